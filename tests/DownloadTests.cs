using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace NotaManager.Tests
{
	[Collection("site")]
	public class DownloadTests
	{
		readonly SiteFixture _site;

		public DownloadTests(SiteFixture site)
		{
			_site = site;
		}

		[Fact]
		public async Task DownloadsEveryChapterBefore239108WithItsPagesAndTranslations()
		{
			// A fresh site, without what other tests posted.
			_site.Stop();
			// Start returns only after the site prints its first console line, which it does once
			// its listener has started, so the login below finds the site up.
			_site.Start();
			var api = new DafaultNotaManager();
			var progress = new List<double>();

			var login = await api.Login(SiteFixture.Login, SiteFixture.Password);
			var script = await api.GetTranslation(progress.Add);

			Assert.Equal(RequestStatus.Sucessful, login.Status);
			var expected = SiteFixture.Book();
			// TakeWhile keeps files in book order up to the first one with NotaID 239108, dropping
			// that file and every later one. Comparing the serialized XML of both scripts checks
			// every field at once.
			expected.Files = expected.Files.TakeWhile(file => file.NotaID != "239108").ToList();
			Assert.Equal(SiteFixture.Xml(expected), SiteFixture.Xml(script));
			// Two of the book's four chapters are downloaded.
			Assert.Equal(new[] { 25.0, 50.0 }, progress);
		}

		[Fact]
		public async Task WrongPasswordIsRefused()
		{
			var api = new DafaultNotaManager();

			var login = await api.Login(SiteFixture.Login, "wrong");

			Assert.Equal(RequestStatus.ServerRefuse, login.Status);
			await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetTranslation());
		}

		[Fact]
		public async Task NoSiteGivesConnectionError()
		{
			// The finally block restarts the site, so later tests in the collection still find it
			// running even if an assertion here fails.
			_site.Stop();
			try
			{
				var login = await new DafaultNotaManager().Login(SiteFixture.Login, SiteFixture.Password);

				Assert.Equal(RequestStatus.ConnectionError, login.Status);
				Assert.NotNull(login.Exception);
			}
			finally
			{
				_site.Start();
			}
		}

		[Fact]
		public async Task GetTranslationNeedsLogin()
		{
			var api = new DafaultNotaManager();
			await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetTranslation());

			await api.Login(SiteFixture.Login, SiteFixture.Password);
			api.Logout();

			await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetTranslation());
		}
	}
}
