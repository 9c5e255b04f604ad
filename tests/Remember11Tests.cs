using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace NotaManager.Tests
{
	public class Remember11Tests
	{
		[Fact]
		public void ReadsTheGameTextPlainAndInRussianLetters()
		{
			// The stand-in game (stubs/Remember11.c) holds the text at the address that the manager reads.
			var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Remember11")) { RedirectStandardOutput = true };
			start.ArgumentList.Add("Mld]an,  hdl!");
			using (var game = Process.Start(start))
			{
				try
				{
					// Reading the game's first output line waits for it to start before its memory
					// is read.
					game.StandardOutput.ReadLine();
					var manager = new Remember11Manager();

					Assert.Equal("Mld]an, hdl!", manager.GetCurrentText("Remember11"));
					Assert.Equal("Привет, мир!", manager.GetCurrentText("Remember11", true));
				}
				finally
				{
					// The game is killed in finally so it does not outlive a failing assertion.
					game.Kill();
				}
			}
		}

		[Fact]
		public void NoProcessOfThatNameGivesNull()
		{
			Assert.Null(new Remember11Manager().GetCurrentText("NoSuchGame"));
		}

		[Fact]
		public void CharactersOutsideTheLetterTablePassThrough()
		{
			// "No 1!" and あ in code page 932.
			var bytes = new byte[] { (byte)'N', (byte)'o', (byte)' ', (byte)'1', (byte)'!', 0x82, 0xA0 };

			Assert.Equal("Ру 1!あ", bytes.ConvertToRus());
			Assert.Equal("No 1!あ", bytes.ConvertToEng());
		}

		[Fact]
		public void KeepsOnlyTheQuoteAfterTheSpeakersName()
		{
			// "Ai「Hi!」", "「Hi!」" and "Ai「Hi!" in code page 932: 「 is 129 'u' and 」 is 129 'v'.
			var named = new byte[] { (byte)'A', (byte)'i', 129, (byte)'u', (byte)'H', (byte)'i', (byte)'!', 129, (byte)'v' };
			var unnamed = named.Skip(2).ToArray();
			var unended = named.Take(7).ToArray();

			Assert.Equal("Hi!", named.ConvertToEng());
			Assert.Equal("Hi!", unnamed.ConvertToEng());
			// Without the closing bracket, the name and the opening bracket are kept.
			Assert.Equal("Ai「Hi!", unended.ConvertToEng());
		}
	}
}
