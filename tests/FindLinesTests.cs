using System.Linq;
using Xunit;

namespace NotaManager.Tests
{
	[Collection("site")]
	public class FindLinesTests
	{
		static string[] ids(System.Collections.Generic.List<Line> lines)
		{
			return lines.Select(line => line.NotaID).ToArray();
		}

		[Fact]
		public void FindsTextInJapEngAndRusAcrossFiles()
		{
			var book = SiteFixture.Book();

			Assert.Equal(new[] { "4001" }, ids(book.FindLines("snowy")));
			Assert.Equal(new[] { "4005" }, ids(book.FindLines("時計")));
			Assert.Equal(new[] { "4001", "4006" }, ids(book.FindLines("Сн")));
			Assert.Empty(book.FindLines("nowhere"));
		}

		[Fact]
		public void GoesOnAfterTheLastLineFound()
		{
			Assert.Equal(new[] { "4006" }, ids(SiteFixture.Book().FindLines("Сн", "239100", "4001")));
		}

		[Fact]
		public void DafaultNotaManagerFindsLinesOnTheSite()
		{
			var api = new DafaultNotaManager();
			// Wait blocks here; FindLines then runs GetTranslation on the thread pool.
			api.Login(SiteFixture.Login, SiteFixture.Password).Wait();

			// "The end." of the last chapter is not found: GetTranslation stops before chapter 239108.
			Assert.Equal(new[] { "4005" }, ids(api.FindLines("The")));
		}
	}
}
