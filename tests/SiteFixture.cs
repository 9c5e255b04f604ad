using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace NotaManager.Tests
{
	/// <summary>
	/// Runs the stand-in Nota site (stubs/NotaSite) on port 80 for the tests of the "site" collection.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		public const string Login = "tester";
		public const string Password = "secret";

		static readonly string _bookFile = Path.Combine(AppContext.BaseDirectory, "book.xml");
		static readonly XmlSerializer _serializer = new XmlSerializer(typeof(Script));

		Process _site;

		public SiteFixture()
		{
			Start();
		}

		public void Start()
		{
			var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
			foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "NotaSite.dll"), Login, Password, _bookFile })
				start.ArgumentList.Add(arg);
			_site = Process.Start(start);
			if (_site.StandardOutput.ReadLine() == null)
				throw new InvalidOperationException("The stand-in site did not start.");
		}

		public void Stop()
		{
			_site.Kill();
			_site.WaitForExit();
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>The book that the stand-in site serves, as its data file holds it.</summary>
		public static Script Book()
		{
			using (var stream = System.IO.File.OpenRead(_bookFile))
				return (Script)_serializer.Deserialize(stream);
		}

		/// <summary>A script as ConsoleUtility writes it.</summary>
		public static string Xml(Script script)
		{
			var writer = new StringWriter();
			_serializer.Serialize(writer, script);
			return writer.ToString();
		}
	}

	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<SiteFixture>
	{
	}
}
