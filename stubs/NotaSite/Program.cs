// Stand-in for the Nota translation site (notabenoid.ru), which can't be had here. It serves, on the
// site's own name and port 80, the pages and forms that DafaultNotaManager uses, for one book held in
// memory and read from a Script XML file as ConsoleUtility writes it: login, the chapters table,
// chapter pages of PageSize lines, and new translations from a logged-in session.
// Usage: NotaSite <login> <password> [book.xml]; a hosts entry points notabenoid.ru at this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using NotaManager;

namespace NotaSite
{
	class Program
	{
		const int PageSize = 3;
		const string BookPath = "/book/54445";

		static Script _book;
		static string _login;
		static string _password;
		static Dictionary<string, string> _sessions = new Dictionary<string, string>();

		static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("Usage: NotaSite login password [book.xml]");
				return;
			}
			_login = args[0];
			_password = args[1];
			var bookFile = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "book.xml");
			using (var stream = System.IO.File.OpenRead(bookFile))
			{
				_book = (Script)new XmlSerializer(typeof(Script)).Deserialize(stream);
			}

			var listener = new HttpListener();
			listener.Prefixes.Add("http://notabenoid.ru:80/");
			listener.Start();
			Console.WriteLine("Listening on http://notabenoid.ru:80/");
			while (true)
			{
				var context = listener.GetContext();
				try
				{
					Handle(context.Request, context.Response);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		static void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			var path = request.Url.AbsolutePath.TrimEnd('/');
			var parts = path.Split('/');
			var isPost = request.HttpMethod == "POST";
			if (isPost && path == "/register/login")
			{
				var form = readForm(request);
				if (form["User[login]"] != _login || form["User[pass]"] != _password)
				{
					response.Redirect("http://notabenoid.ru/register/login");
					return;
				}
				var session = Guid.NewGuid().ToString("N");
				_sessions[session] = _login;
				response.AppendCookie(new Cookie("session", session, "/"));
				response.Redirect("http://notabenoid.ru/index.php");
			}
			else if (!isPost && (path == "/index.php" || path == "/register/login"))
				write(response, "<html><body><h1>Notabenoid</h1></body></html>");
			else if (!isPost && path == BookPath)
				write(response, chaptersPage());
			else if (!isPost && parts.Length == 4 && path.StartsWith(BookPath + "/"))
			{
				var file = _book.Files.FirstOrDefault(f => f.NotaID == parts[3]);
				int page;
				if (!int.TryParse(request.QueryString["page"], out page))
					page = 1;
				if (file == null)
					response.StatusCode = 404;
				else
					write(response, chapterPage(file, page));
			}
			else if (isPost && parts.Length == 6 && path.StartsWith(BookPath + "/") && parts[5] == "translate")
				translate(request, response, parts[3], parts[4]);
			else
				response.StatusCode = 404;
		}

		static string chaptersPage()
		{
			var html = new StringBuilder("<html><body><table id=\"Chapters\"><tbody>");
			foreach (var file in _book.Files)
				html.AppendFormat("<tr><td><a href=\"{0}/{1}\">{2}</a></td></tr>", BookPath, file.NotaID, WebUtility.HtmlEncode(file.Title));
			return html.Append("</tbody></table></body></html>").ToString();
		}

		static string chapterPage(NotaManager.File file, int page)
		{
			var html = new StringBuilder("<html><body><div id=\"tb-main\">");
			var pages = (file.Lines.Count + PageSize - 1) / PageSize;
			if (pages > 1)
			{
				html.Append("<div class=\"chic-pages\"><ul class=\"selectable\">");
				for (int i = 1; i <= pages; i++)
				{
					if (i != page)
						html.AppendFormat("<li><a href=\"?page={0}\">{0}</a></li>", i);
				}
				html.Append("</ul></div>");
			}
			html.Append("<table id=\"Tr\"><tbody>");
			foreach (var line in file.Lines.Skip((page - 1) * PageSize).Take(PageSize))
			{
				html.AppendFormat("<tr id=\"o{0}\"><td class=\"o\"><p class=\"text\">{1}<br>{2}</p></td><td class=\"t\">",
					line.NotaID, WebUtility.HtmlEncode(line.Jap), WebUtility.HtmlEncode(line.Eng));
				foreach (var rus in line.Rus)
				{
					html.AppendFormat("<div><p class=\"text\">{0}</p><div class=\"rating\"><a class=\"base current\">{1}</a></div>"
						+ "<p class=\"info\"><a class=\"user\">{2}</a> {3}</p></div>",
						WebUtility.HtmlEncode(rus.Value), rus.Rating, WebUtility.HtmlEncode(rus.Translator),
						rus.Date.ToString("d.MM.yy в H:mm", CultureInfo.InvariantCulture));
				}
				html.Append("</td></tr>");
			}
			return html.Append("</tbody></table></div></body></html>").ToString();
		}

		static void translate(HttpListenerRequest request, HttpListenerResponse response, string fileId, string lineId)
		{
			string user;
			var session = request.Cookies["session"];
			if (session == null || !_sessions.TryGetValue(session.Value, out user))
			{
				response.StatusCode = 403;
				return;
			}
			var file = _book.Files.FirstOrDefault(f => f.NotaID == fileId);
			var line = file == null ? null : file.Lines.FirstOrDefault(l => l.NotaID == lineId);
			if (line == null)
			{
				response.StatusCode = 404;
				return;
			}
			var body = readForm(request)["Translation[body]"];
			line.Rus.Add(new RatedString() { Translator = user, Date = DateTime.Now, Value = body, Rating = 0 });
			write(response, "{\"status\":\"ok\"}");
		}

		static System.Collections.Specialized.NameValueCollection readForm(HttpListenerRequest request)
		{
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				return HttpUtility.ParseQueryString(reader.ReadToEnd());
			}
		}

		static void write(HttpListenerResponse response, string html)
		{
			var bytes = Encoding.UTF8.GetBytes(html);
			response.ContentType = "text/html; charset=utf-8";
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
