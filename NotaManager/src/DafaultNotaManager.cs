/*
 * Scrapes a book's chapters and their rated translations from a translation site over HTTP, and
 * posts new translations back. Login posts the form credentials and sets a flag that
 * GetTranslation requires. The shared cookie container carries the session into every later get
 * and post. GetTranslation reads the chapter table from the book page, then fetches each chapter's
 * first page and any further pages and parses every table row into a Line. The synchronous Post
 * and FindLines wrappers block on the asynchronous calls.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace NotaManager {
	public class DafaultNotaManager : INotaManager {

		/// <summary>
		/// Set only by a successful Login and cleared by Logout; GetTranslation refuses to run
		/// while it is false.
		/// </summary>
		private bool _logged;
		/// <summary>
		/// Values are URL-encoded before formatting, but the bracketed keys stay raw until post
		/// escapes them.
		/// </summary>
		private string _loginTemplate = "User[login]={0}&User[pass]={1}";
		private string _translationTextTemplate = "Translation[body]={0}&ajax=1";
		private string _loginURL = @"http://notabenoid.ru/register/login";
		private string _bookURL = @"http://notabenoid.ru/book/54445";
		private string _chapterURL = @"http://notabenoid.ru/book/54445/{0}";
		/// <summary>
		/// The first placeholder takes the chapter id, the second the line id.
		/// </summary>
		private string _translateURL = @"http://notabenoid.ru/book/54445/{0}/{1}/translate";
		private HtmlDocument _document;
		/// <summary>
		/// Shared by every request so the session cookie set at login is sent with later requests.
		/// </summary>
		private CookieContainer _cookies;

		public DafaultNotaManager() {
			_cookies = new CookieContainer();
			_logged = false;
			_document = new HtmlDocument();
		}

		/// <summary>
		/// Returns ConnectionError with the exception for any thrown failure, network errors
		/// included. Returns ServerRefuse when the response ends on any address other than the
		/// index page.
		/// </summary>
		public async Task<LoginResult> Login(string username, string password) {
			try {
				var data = string.Format(_loginTemplate, WebUtility.UrlEncode(username), WebUtility.UrlEncode(password));
				using var response = await post(_loginURL, data, false);
				//if good redir to http://notabenoid.ru/index.php else to http://notabenoid.ru/register/login
				if (response.ResponseUri.AbsoluteUri != "http://notabenoid.ru/index.php")
					return new LoginResult() { Status = RequestStatus.ServerRefuse };
				_logged = true;
				return new LoginResult() { Status = RequestStatus.Sucessful };
			}
			catch (Exception ex) {
				return new LoginResult() { Status = RequestStatus.ConnectionError, Exception = ex };
			}
		}

		/// <summary>
		/// Only clears the flag; the cookies stay in the container and no request is sent to the
		/// server.
		/// </summary>
		public void Logout() {
			_logged = false;
		}

		/// <summary>
		/// The callback receives percent complete after each chapter: with four chapters it gets
		/// 25, 50, 75 and 100.
		/// </summary>
		public async Task<Script> GetTranslation(Action<double> callback = null) {
			if (!_logged)
				throw new InvalidOperationException("You must login first!");

			var script = new Script { Files = new List<File>() };

			using var response = await get(_bookURL);
			var stream = response.GetResponseStream();
			_document.Load(stream, Encoding.UTF8);
			// Each chapter row's first cell holds a link whose last path segment is taken as the
			// chapter id.
			var chapters = _document.GetElementbyId("Chapters");
			var trs = chapters.Element("tbody").Elements("tr");
			var id_name = trs.Select(tr => {
				var a = tr.FirstChild.Element("a");
				var name = a.InnerText;
				var href = a.Attributes.First(attr => attr.Name == "href").Value;
				var id = href.Split('/').Last();
				return new { Title = name, Id = id };
			}).ToList();

			int progress = 1;
			int count = id_name.Count;
			foreach (var item in id_name) {
				// Loading stops at this chapter id, so it and every later chapter are left out,
				// and the callback then never reports 100.
				if (item.Id == "239108")
					break;
				await loadChapter(item.Id, item.Title, script);
				if (callback != null) {
					double val = (double)progress / count;
					callback(val * 100);
				}
				progress++;
			}
			return script;
		}

		/// <summary>
		/// Pagination links found on the first page are fetched afterward, with their hrefs
		/// appended as-is to the chapter URL. One document object is reloaded for each page. Lines
		/// accumulate in page order before the file is added to the script.
		/// </summary>
		private async Task loadChapter(string chapterId, string chapterTitle, Script script) {
			var chapterUrl = string.Format(_chapterURL, chapterId);
			var file = new File() { Title = chapterTitle, NotaID = chapterId, Lines = new List<Line>() };

			using var response = await get(chapterUrl);
			var document = new HtmlDocument();
			document.Load(response.GetResponseStream(), Encoding.UTF8);
			var pagesNode = document.GetElementbyId("tb-main").Descendants("div").ElementWithAttribute("class", "chic-pages");
			var pageUrls = new List<string>();
			// A chapter without the pages block has a single page.
			if (pagesNode != null) {
				pageUrls.AddRange(pagesNode.Elements("ul").ElementWithAttribute("class", "selectable").Descendants("a").Select(a => a.Attributes.First(attr => attr.Name == "href").Value).ToList());
			}
			loadChapter(document, file);

			foreach (var pageUrl in pageUrls) {
				using var pageResponse = await get(chapterUrl + pageUrl);
				document.Load(pageResponse.GetResponseStream(), Encoding.UTF8);
				loadChapter(document, file);
			}
			script.Files.Add(file);
		}

		/// <summary>
		/// In each row's original cell, a br separates two texts. The part before it is kept as
		/// Japanese, and the part after it as English with line breaks removed. Each div in the
		/// translation cell becomes one RatedString.
		/// </summary>
		private void loadChapter(HtmlDocument doc, File file) {
			var trs = doc.GetElementbyId("Tr").Element("tbody").Elements("tr");
			var lines = trs.Select(tr => {
				var tds = tr.Elements("td");
				var jp = tds.ElementWithAttribute("class", "o");
				var tl = tds.ElementWithAttribute("class", "t");
				var strs = jp.Descendants("p").ElementWithAttribute("class", "text").InnerHtml.Replace("<br>", "ð").Split('ð');
				var ratedStrings = tl.Elements("div").Select(translate => {
					var text = translate.Descendants("p").ElementWithAttribute("class", "text").InnerHtml;
					var rating = translate.Descendants("div").ElementWithAttribute("class", "rating").Elements("a").ElementWithAttribute("class", "base current").InnerText;
					var translator = translate.Descendants("a").ElementWithAttribute("class", "user").InnerText;
					var datestr = translate.Descendants("p").ElementWithAttribute("class", "info").ChildNodes.Last(node => node.NodeType == HtmlNodeType.Text).InnerText.Trim();
					// A null provider means the current culture parses the date. A mismatch throws
					// FormatException, as does a non-numeric rating in int.Parse.
					var date = DateTime.ParseExact(datestr, "d.MM.yy в H:mm", null);
					return new RatedString() {
						Value = text,
						Rating = int.Parse(rating),
						Date = date,
						Translator = translator,
					};
				}).ToList();
				// The row id's first character is dropped, so "x42" would give "42".
				string id = tr.Attributes.First(attr => attr.Name == "id").Value;
				var english = strs[1].Replace("\r", "").Replace("\n", "");
				var japanise = strs[0];
				return new Line() {
					Jap = japanise,
					Eng = english,
					Rus = ratedStrings,
					NotaID = id.Substring(1, id.Length - 1)
				};
			});
			// The Select is lazy, so the parsing, and any exception from it, happens here.
			file.Lines.AddRange(lines);
		}

		/// <summary>
		/// Does not check the login flag; the request relies on whatever cookies the container
		/// holds.
		/// </summary>
		public async Task Post(NewTranslation translation) {
			var url = string.Format(_translateURL, translation.TargetFileNotaID, translation.TargetLineNotaID);
			var data = string.Format(_translationTextTemplate, WebUtility.UrlEncode(translation.Value));
			using var response = await post(url, data);
		}

		// The two below wait off the caller's synchronization context, so that they can't deadlock it.
		public void Post(List<NewTranslation> translations) {
			// Translations are posted one at a time in list order. A failure stops the rest and is
			// rethrown to the caller.
			Task.Run(async () => {
				foreach (var translation in translations)
					await Post(translation);
			}).GetAwaiter().GetResult();
		}

		public List<Line> FindLines(string text) {
			// Downloads and parses the whole book on every call, and throws if not logged in.
			return Task.Run(() => GetTranslation()).GetAwaiter().GetResult().FindLines(text);
		}

		private async Task<HttpWebResponse> get(string url) {
			var httpRequest = WebRequest.CreateHttp(url);
			httpRequest.CookieContainer = _cookies;
			// A null proxy makes the request bypass any system proxy.
			httpRequest.Proxy = null;
			return (HttpWebResponse)await httpRequest.GetResponseAsync();
		}

		private async Task<HttpWebResponse> post(string url, string data, bool updateCookies = false) {
			var httpRequest = WebRequest.CreateHttp(url);
			httpRequest.CookieContainer = _cookies;
			httpRequest.Proxy = null;
			httpRequest.Method = "POST";
			httpRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
			httpRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

			// Escapes the literal brackets of the form keys. Values were already encoded, so they
			// contain no raw brackets to change.
			var dataReplaced = data.Replace("[", "%5B").Replace("]", "%5D");
			var dataUTF8 = Encoding.UTF8.GetBytes(dataReplaced);
			int dataLength = dataUTF8.Length;
			// ContentLength counts UTF-8 bytes rather than characters, so it matches what is
			// written.
			httpRequest.ContentLength = dataLength;
			using (var stream = await httpRequest.GetRequestStreamAsync()) {
				await stream.WriteAsync(dataUTF8, 0, dataLength);
			}

			return (HttpWebResponse)await httpRequest.GetResponseAsync();
		}
	}
}
