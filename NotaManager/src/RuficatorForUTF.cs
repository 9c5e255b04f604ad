/*
 * Turns code page 932 bytes into strings. Both public extensions decode the bytes, and then
 * ChopNames trims the text to the part between the last '「' and the last '」' when these come in
 * that order. ConvertToRus also replaces the listed ASCII characters through _conversion, while
 * ConvertToEng leaves every character as it is. In each result, double spaces are collapsed once.
 * Remember11Manager picks one of the two methods by its flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NotaManager
{
	public static class RuficatorForUTF
	{
		// .NET knows code page 932 only through the code pages encoding provider.
		static RuficatorForUTF()
		{
			// A static constructor runs before the first call to ConvertToRus or ConvertToEng, so
			// GetEncoding(932) in those methods finds the registered provider.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		}

		/// <summary>
		/// Maps each listed ASCII character to the UTF-8 decoding of its byte pair, and maps space
		/// to itself. The keys are space, '&lt;' to '&gt;', 'A' to 'Z', '[', '^', ']', '|', '}',
		/// 'a' to 'z' and '{'. ConvertToRus copies any character missing from this table unchanged.
		/// </summary>
		static Dictionary<char, string> _conversion = new Dictionary<char, string>
		{
			{(char)32, Encoding.UTF8.GetString(new byte[]{ 32})},
			{'<', Encoding.UTF8.GetString(new byte[]{ 208,144})},
			{'=', Encoding.UTF8.GetString(new byte[]{ 208,145})},
			{'>', Encoding.UTF8.GetString(new byte[]{ 208,146})},
			{'A', Encoding.UTF8.GetString(new byte[]{ 208,147})},
			{'B', Encoding.UTF8.GetString(new byte[]{ 208,148})},
			{'C', Encoding.UTF8.GetString(new byte[]{ 208,149})},
			{'D', Encoding.UTF8.GetString(new byte[]{ 208,150})},
			{'E', Encoding.UTF8.GetString(new byte[]{ 208,151})},
			{'F', Encoding.UTF8.GetString(new byte[]{ 208,152})},
			{'G', Encoding.UTF8.GetString(new byte[]{ 208,153})},
			{'H', Encoding.UTF8.GetString(new byte[]{ 208,154})},
			{'I', Encoding.UTF8.GetString(new byte[]{ 208,155})},
			{'J', Encoding.UTF8.GetString(new byte[]{ 208,156})},
			{'K', Encoding.UTF8.GetString(new byte[]{ 208,157})},
			{'L', Encoding.UTF8.GetString(new byte[]{ 208,158})},
			{'M', Encoding.UTF8.GetString(new byte[]{ 208,159})},
			{'N', Encoding.UTF8.GetString(new byte[]{ 208,160})},
			{'O', Encoding.UTF8.GetString(new byte[]{ 208,161})},
			{'P', Encoding.UTF8.GetString(new byte[]{ 208,162})},
			{'Q', Encoding.UTF8.GetString(new byte[]{ 208,163})},
			{'R', Encoding.UTF8.GetString(new byte[]{ 208,164})},
			{'S', Encoding.UTF8.GetString(new byte[]{ 208,165})},
			{'T', Encoding.UTF8.GetString(new byte[]{ 208,166})},
			{'U', Encoding.UTF8.GetString(new byte[]{ 208,167})},
			{'V', Encoding.UTF8.GetString(new byte[]{ 208,168})},
			{'W', Encoding.UTF8.GetString(new byte[]{ 208,169})},
			{'X', Encoding.UTF8.GetString(new byte[]{ 208,173})},
			{'Y', Encoding.UTF8.GetString(new byte[]{ 208,174})},
			{'Z', Encoding.UTF8.GetString(new byte[]{ 208,175})},
			{'[', Encoding.UTF8.GetString(new byte[]{ 208,176})},
			{'^', Encoding.UTF8.GetString(new byte[]{ 208,177})},
			{']', Encoding.UTF8.GetString(new byte[]{ 208,178})},
			{'|', Encoding.UTF8.GetString(new byte[]{ 208,179})},
			{'}', Encoding.UTF8.GetString(new byte[]{ 208,180})},
			{'a', Encoding.UTF8.GetString(new byte[]{ 208,181})},
			{'b', Encoding.UTF8.GetString(new byte[]{ 208,182})},
			{'c', Encoding.UTF8.GetString(new byte[]{ 208,183})},
			{'d', Encoding.UTF8.GetString(new byte[]{ 208,184})},
			{'e', Encoding.UTF8.GetString(new byte[]{ 208,185})},
			{'f', Encoding.UTF8.GetString(new byte[]{ 208,186})},
			{'g', Encoding.UTF8.GetString(new byte[]{ 208,187})},
			{'h', Encoding.UTF8.GetString(new byte[]{ 208,188})},
			{'i', Encoding.UTF8.GetString(new byte[]{ 208,189})},
			{'j', Encoding.UTF8.GetString(new byte[]{ 208,190})},
			{'k', Encoding.UTF8.GetString(new byte[]{ 208,191})},
			{'l', Encoding.UTF8.GetString(new byte[]{ 209,128})},
			{'m', Encoding.UTF8.GetString(new byte[]{ 209,129})},
			{'n', Encoding.UTF8.GetString(new byte[]{ 209,130})},
			{'o', Encoding.UTF8.GetString(new byte[]{ 209,131})},
			{'p', Encoding.UTF8.GetString(new byte[]{ 209,132})},
			{'q', Encoding.UTF8.GetString(new byte[]{ 209,133})},
			{'r', Encoding.UTF8.GetString(new byte[]{ 209,134})},
			{'s', Encoding.UTF8.GetString(new byte[]{ 209,135})},
			{'t', Encoding.UTF8.GetString(new byte[]{ 209,136})},
			{'u', Encoding.UTF8.GetString(new byte[]{ 209,137})},
			{'v', Encoding.UTF8.GetString(new byte[]{ 209,138})},
			{'w', Encoding.UTF8.GetString(new byte[]{ 209,139})},
			{'x', Encoding.UTF8.GetString(new byte[]{ 209,140})},
			{'y', Encoding.UTF8.GetString(new byte[]{ 209,141})},
			{'z', Encoding.UTF8.GetString(new byte[]{ 209,142})},
			{'{', Encoding.UTF8.GetString(new byte[]{ 209,143})},
		};

		static Dictionary<char, string> _liters = new Dictionary<char, string>
		{
			{((char)32),   (" ")},
			{'<' ,  ("郐")},
			{'=' ,  ("釐")},
			{'>' ,  ("鋐")},
			{'A' ,  ("鏐")},
			{'B' ,  ("铐")},
			{'C' ,  ("闐")},
			{'D' ,  ("雐")},
			{'E' ,  ("韐")},
			{'F' ,  ("飐")},
			{'G' ,  ("킙")},
			{'H' ,  ("킚")},
			{'I' ,  ("킛")},
			{'J' ,  ("킜")},
			{'K' ,  ("킝")},
			{'L' ,  ("킞")},
			{'M' ,  ("킟")},
			{'N' ,  ("킠")},
			{'O' ,  ("킡")},
			{'P' ,  ("킢")},
			{'Q' ,  ("킣")},
			{'R' ,  ("키")},
			{'S' ,  ("킥")},
			{'T' ,  ("킦")},
			{'U' ,  ("킧")},
			{'V' ,  ("킨")},
			{'W' ,  ("킩")},
			{'X' ,  ("킭")},
			{'Y' ,  ("킮")},
			{'Z' ,  ("킯")},
			{'[' ,  ("킰")},
			{'^' ,  ("킱")},
			{']' ,  ("킲")},
			{'|' ,  ("킳")},
			{'}' ,  ("킴")},
			{'a' ,  ("킵")},
			{'b' ,  ("킶")},
			{'c' ,  ("킷")},
			{'d' ,  ("킸")},
			{'e' ,  ("킹")},
			{'f' ,  ("킺")},
			{'j' ,  ("킻")},
			{'h' ,  ("킼")},
			{'i' ,  ("킽")},
			{'g' ,  ("킾")},
			{'k' ,  ("킿")},
			{'l' ,  ("톀")},
			{'m' ,  ("톁")},
			{'n' ,  ("톂")},
			{'o' ,  ("톃")},
			{'p' ,  ("톄")},
			{'q' ,  ("톅")},
			{'r' ,  ("톆")},
			{'s' ,  ("톇")},
			{'t' ,  ("톈")},
			{'u' ,  ("톉")},
			{'v' ,  ("톊")},
			{'w' ,  ("톋")},
			{'x' ,  ("톌")},
			{'y' ,  ("톍")},
			{'z' ,  ("톎")},
			{'{' ,  ("톏")}
		};

		/// <summary>
		/// Bytes for the key characters decode to those same characters under code page 932, so the
		/// lookup below sees them. Every other decoded character, including multi-byte ones, is
		/// looked up too but finds no entry.
		/// </summary>
		public static string ConvertToRus(this byte[] sourceBytes)
		{
			var ansiString = Encoding.GetEncoding(932).GetString(sourceBytes);

			var stringBuffer = ChopNames(ansiString);

			var sb = new StringBuilder();
			// Example: 'A' is replaced by its _conversion entry, while a digit, or a marker left
			// because ChopNames found no ordered pair, is appended unchanged.
			foreach (var c in stringBuffer)
			{
				if (_conversion.ContainsKey(c))
				{
					sb.Append(_conversion[c]);
				}
				else
				{
					sb.Append(c);
				}
			}

			// Replace does not rescan its own output, so three spaces in a row become two, and
			// four become two.
			return sb.ToString().Replace("  "," ");
		}

		/// <summary>
		/// Uses the same decoding and ChopNames step as ConvertToRus but maps no characters; only
		/// the single pass of double-space collapsing follows.
		/// </summary>
		public static string ConvertToEng(this byte[] sourceBytes)
		{
			var ansiString = Encoding.GetEncoding(932).GetString(sourceBytes);

			var stringBuffer = ChopNames(ansiString);

			return stringBuffer.Replace("  ", " ");
		}

		/// <summary>
		/// Looks for the start marker '「' and the end marker '」' (bytes 129 'u' and 129 'v', which
		/// code page 932 has decoded into one character each). If a start is found and an end
		/// follows it, returns the text strictly between them. Otherwise it returns the whole text.
		/// </summary>
		static string ChopNames(this string text)
		{
			var result = "";

			// bt stays -1 when no start exists.
			int bt = -1;
			// et starts at 0, which never exceeds a found bt, so a text with no end marker takes
			// the whole-text branch.
			int et = 0;
			int i = 0;
			// Each marker overwrites the earlier index, so bt and et end as the last start and the
			// last end. For 「a」「b」 this gives bt 3 and et 5, and only "b" is returned.
			foreach (var b in text)
			{
				if (b == '「')
				{
					bt = i;
				}
				if (b == '」')
				{
					et = i;
				}

				i++;
			}
			// Without an end marker after the start, et - bt - 1 would be negative, so the whole
			// text is kept.
			if (bt != -1 && et > bt)
			{
				// Example: with markers at indices 0 and 4, bt = 0 and et = 4, so indices 1
				// through 3 are kept.
				result = text.Substring(bt + 1, et - bt - 1);
			}
			else
			{
				// This branch is also taken when the last end comes before the last start, as in
				// a」「b, which is then returned whole with its markers.
				result = text;
			}

			return result;
		}
	}
}
