/*
 * Loads message catalogs into id-to-text dictionaries from three sources: a masked binary stream,
 * an XML catalog filtered by language name, and plain text with one message per line. The masked
 * stream is unmasked, decoded to text and then handed to the plain-text parser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Melradex.Software.Shared.Cad.Common.Interfaces;

namespace Melradex.Software.Shared.Cad.Common.Localization
{
	/// <summary>
	/// Helpers to load Message Catalogs
	/// </summary>
	public static class MelradexMessageCatalog
	{
		private const string EncryptStreamHeader = "SPIMSG0001\r\n\x1a\0\0";

		public static IDictionary<int, string> GetMessageCatalogFromEncryptedStream(Stream encryptedStream)
		{
			var encryptedBytes = new byte[encryptedStream.Length];
			encryptedStream.Read(encryptedBytes, 0, (int)encryptedStream.Length);

			// The header's byte length under Encoding.Default sets how many leading bytes are
			// skipped before unmasking and decoding.
			var headerBytes = Encoding.Default.GetBytes(EncryptStreamHeader);
			var headerSize = headerBytes.Length;
			for (int i = headerSize; i < encryptedBytes.Length; i++)
			{
				// Each later byte is XORed with one of two fixed masks, alternating by whether its
				// offset after the header is even or odd.
				encryptedBytes[i] ^= (byte)(((i - headerSize) % 2 == 0) ? 0x55 : 0xA5);
			}

			// The rest is decoded as UTF-16, and each NUL character is turned into a line break
			// for the text parser.
			var text = Encoding.Unicode.GetString(encryptedBytes, headerSize, encryptedBytes.Length - headerSize).Replace("\0", "\r\n");
			return GetMessageCatalogFromText(text);
		}

		public static IDictionary<int, string> GetMessagesFromCatalog(Stream messageCatalogStream, string language)
		{
			var catalog = new Dictionary<int, string>();

			var xmlDoc = new XmlDocument();
			// A null resolver stops XmlDocument from fetching external resources while it loads.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(messageCatalogStream);

			var rootNode = xmlDoc.DocumentElement;
		
			if (rootNode == null)
			{
				throw new Exception("Xml is empty");
			}

			if (rootNode.Name != "Catalog")
			{
				throw new Exception("Xml Root Node is not a Catalog");
			}

			XmlNode languageNode = null;
			// The first Language whose Lng_Name matches exactly is used. Its Lng_ID then selects
			// the Text entries under the root.
			foreach (XmlNode candidateNode in rootNode.SelectNodes("Language"))
			{
				var nameNode = candidateNode.SelectSingleNode("Lng_Name");
				if (nameNode != null && nameNode.InnerText == language)
				{
					languageNode = candidateNode;
					break;
				}
			}

			if (languageNode == null)
			{
				throw new Exception("Message Catalog contains no Language named \"" + language + "\"");
			}

			var currLanguageId = languageNode.SelectSingleNode("Lng_ID").InnerText;

			var langMsgNodes = rootNode.SelectNodes("Text[Lng_ID='" + currLanguageId + "']");

			foreach (XmlNode textNode in langMsgNodes)
			{
				var messageId = int.Parse(textNode.SelectSingleNode("Msg_Number").InnerText);
				var message = textNode.SelectSingleNode("Txt_Message").InnerText;
				// A repeated Msg_Number overwrites the earlier text here.
				catalog[messageId] = message;
			}

			return catalog;
		}

		public static IDictionary<int, string> GetMessageCatalogFromText(string messages)
		{
			var messageCatalog = new Dictionary<int, string>();
			var lines = messages.Split(new[] { "\r\n" }, StringSplitOptions.None);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				// Blank lines and lines starting with '$' are skipped. Every other line holds the
				// id, one space, then the text.
				if ( !string.IsNullOrEmpty(line) && !line.StartsWith("$"))
				{
					int posn = line.IndexOf(' ');
					var key = posn > 0 ? line.Substring(0, posn) : line;
					var text = posn > 0 ? line.Substring(posn + 1) : string.Empty;
					// A literal backslash-n becomes a line break. For example, "100 Hello\nWorld"
					// yields 100 = "Hello", a line break, then "World"; "100" alone yields an
					// empty text.
					text = text.Replace("\\n", "\r\n");
					int msg = 0;
					if (int.TryParse(key, out msg))
					{
						// Add throws ArgumentException on a repeated id, so each id may appear
						// only once in text catalogs.
						messageCatalog.Add(msg, text);
					}
					else
					{
						// The line number in the message is 1-based.
						throw new InvalidOperationException("Invalid Line " + (i + 1) + ": " + line);
					}
				}
			}

			return messageCatalog;
		}
	}
}
