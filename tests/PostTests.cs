using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xunit;

namespace NotaManager.Tests
{
	[Collection("site")]
	public class PostTests
	{
		static NewTranslation translation(string fileId, string lineId, string value)
		{
			return new NewTranslation() { TargetFileNotaID = fileId, TargetLineNotaID = lineId, Value = value };
		}

		static async Task<Dictionary<string, Line>> download(DafaultNotaManager api)
		{
			return (await api.GetTranslation()).Files.SelectMany(file => file.Lines).ToDictionary(line => line.NotaID);
		}

		static int connectionsToTheSite()
		{
			// Counts established TCP connections to remote port 80 across the whole machine, not
			// only this process's, so the test compares it with a count taken just before the
			// login.
			return IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(connection => connection.RemoteEndPoint.Port == 80 && connection.State == TcpState.Established);
		}

		[Fact]
		public async Task PostedTranslationsShowInTheNextDownload()
		{
			var connections = connectionsToTheSite();
			var api = new DafaultNotaManager();
			await api.Login(SiteFixture.Login, SiteFixture.Password);

			await api.Post(translation("239100", "4002", "Холодно..."));
			api.Post(new List<NewTranslation> {
				translation("239101", "4004", "Кто здесь?"),
				translation("239101", "4004", "Здесь кто-нибудь есть?"),
			});
			// Each response is closed, so the login and the three posts leave at most one connection open.
			Assert.True(connectionsToTheSite() <= connections + 1);

			var lines = await download(api);
			var single = Assert.Single(lines["4002"].Rus);
			Assert.Equal("Холодно...", single.Value);
			Assert.Equal(SiteFixture.Login, single.Translator);
			// The site appends each post to the line's list, so the two values for 4004 come back
			// in the order they were posted.
			Assert.Equal(new[] { "Кто здесь?", "Здесь кто-нибудь есть?" }, lines["4004"].Rus.Select(rus => rus.Value));
			Assert.All(lines["4004"].Rus, rus => Assert.Equal(SiteFixture.Login, rus.Translator));
		}

		[Fact]
		public async Task PostWithoutLoginIsRefused()
		{
			var api = new DafaultNotaManager();

			var refused = await Assert.ThrowsAsync<WebException>(() => api.Post(translation("239101", "4003", "Где же я?")));

			Assert.Equal(HttpStatusCode.Forbidden, ((HttpWebResponse)refused.Response).StatusCode);
			await api.Login(SiteFixture.Login, SiteFixture.Password);
			Assert.Equal(new[] { "Где я?" }, (await download(api))["4003"].Rus.Select(rus => rus.Value));
		}
	}
}
