/*
 * Returns the first node that has an attribute of the given name whose value contains, not equals,
 * the given text, or null when no node matches.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NotaManager
{
	public static class HtmlHelper
	{
		public static HtmlNode ElementWithAttribute(this IEnumerable<HtmlNode> nodes, string attributeName, string attributeValue)
		{
			return nodes.FirstOrDefault(x => x.Attributes.Any(attr => attr.Name == attributeName && attr.Value.Contains(attributeValue)));
		}
	}
}
