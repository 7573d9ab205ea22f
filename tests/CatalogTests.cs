/*
 * Checks the three catalog readers: plain text, XML with a chosen language, and the encrypted
 * format, which must give the same dictionary as its text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Melradex.Software.Shared.Cad.Common.Localization;
using Xunit;

namespace Melradex.Software.Shared.Cad.Common.Tests
{
	public class CatalogTests
	{
		/// <summary>
		/// Holds a $ comment line, an escaped \n, a blank line and a two-digit number, so only two
		/// entries result.
		/// </summary>
		private const string Text = "$ comment\r\n1 One\\nline\r\n\r\n22 Two {0}";

		[Fact]
		public void ReadsTextCatalogAndNamesABadLine()
		{
			var catalog = MelradexMessageCatalog.GetMessageCatalogFromText(Text);
			Assert.Equal(2, catalog.Count);
			Assert.Equal("One\r\nline", catalog[1]);
			Assert.Equal("Two {0}", catalog[22]);

			var error = Assert.Throws<InvalidOperationException>(() => MelradexMessageCatalog.GetMessageCatalogFromText("1 a\r\nx b"));
			Assert.Contains("Invalid Line 2: x b", error.Message);
		}

		[Fact]
		public void ReadsNamedLanguageOfXmlCatalog()
		{
			const string xml = "<Catalog>"
				+ "<Language><Lng_ID>1</Lng_ID><Lng_Name>English</Lng_Name></Language>"
				+ "<Language><Lng_ID>2</Lng_ID><Lng_Name>Deutsch</Lng_Name></Language>"
				+ "<Text><Lng_ID>1</Lng_ID><Msg_Number>5</Msg_Number><Txt_Message>Yes</Txt_Message></Text>"
				+ "<Text><Lng_ID>2</Lng_ID><Msg_Number>5</Msg_Number><Txt_Message>Ja</Txt_Message></Text>"
				+ "</Catalog>";
			var catalog = MelradexMessageCatalog.GetMessagesFromCatalog(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "Deutsch");
			Assert.Equal("Ja", Assert.Single(catalog).Value);

			// An unknown language name throws exactly Exception, since Assert.Throws does not
			// accept derived types.
			Assert.Throws<Exception>(() => MelradexMessageCatalog.GetMessagesFromCatalog(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "French"));
		}

		[Fact]
		public void ReadsEncryptedCatalogAsItsText()
		{
			var header = Encoding.ASCII.GetBytes("SPIMSG0001\r\n\x1a\0\0");
			// The body is the same text as UTF-16, with each CRLF turned into a NUL and a NUL
			// added at the end, and its bytes are XORed with 0x55 at even and 0xA5 at odd
			// positions.
			var body = Encoding.Unicode.GetBytes(Text.Replace("\r\n", "\0") + "\0");
			for (int i = 0; i < body.Length; i++)
			{
				body[i] ^= (byte)(i % 2 == 0 ? 0x55 : 0xA5);
			}

			var catalog = MelradexMessageCatalog.GetMessageCatalogFromEncryptedStream(new MemoryStream(header.Concat(body).ToArray()));
			Assert.Equal(MelradexMessageCatalog.GetMessageCatalogFromText(Text), catalog);
		}
	}
}
