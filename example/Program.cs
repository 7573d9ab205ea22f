/*
 * Sorts a delimited list of items from the command line and prints them one per line. A catalog
 * named by -catalog is loaded and installed as the localization provider first. Then -help is
 * answered, then the options are read into SortOptions, and only then are the items split, sorted
 * and cut to -top. Loading the catalog first lets the errors reported while the options are read
 * come from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melradex.Software.Shared.Cad.Common.Comparer;
using Melradex.Software.Shared.Cad.Common.Console;
using Melradex.Software.Shared.Cad.Common.Extensions;
using Melradex.Software.Shared.Cad.Common.Localization;

namespace Melradex.Software.Shared.Cad.Common.Example
{
	public enum SortOrder
	{
		Ascending,
		Descending
	}

	/// <summary>
	/// Each attributed property is one option; options without IsOptional must be given, and
	/// OptionCategory names head groups in the usage text.
	/// </summary>
	public class SortOptions : CommandLineOptions
	{
		[OptionCategory("Input")]
		[Option("items", "list", "The items to sort, separated by the delimiter.")]
		public string Items { get; set; }

		[Option("delimiter", "text", "The text that separates the items, \",\" if not given.", IsOptional = true)]
		public string Delimiter { get; set; } = ",";

		/// <summary>
		/// Stays at Ascending, the enum's zero value, when -order is absent.
		/// </summary>
		[OptionCategory("Output")]
		[Option("order", "order", "The order of the sorted items.", IsOptional = true)]
		[EnumValue(SortOrder.Ascending, "asc", "Smallest first.")]
		[EnumValue(SortOrder.Descending, "desc", "Largest first.")]
		public SortOrder Order { get; set; }

		[Option("top", "count", "Print only the first count items.", IsOptional = true)]
		public int? Top { get; set; }

		[OptionCategory("Messages")]
		[Option("catalog", "file", "A message catalog: a .xml file, a .txt file or an encrypted catalog.", IsOptional = true)]
		public string Catalog { get; set; }

		[Option("language", "name", "The language to take from a .xml catalog.", IsOptional = true)]
		public string Language { get; set; }

		[Option("help", "", "Print this help.")]
		public bool Help { get; set; }
	}

	public static class Program
	{
		public static int Main()
		{
			var options = new SortOptions();
			if (options.HasOption("catalog"))
			{
				var path = options.GetOptionValues()["catalog"];
				IDictionary<int, string> catalog;
				using (var stream = File.OpenRead(path))
				{
					// The extension picks the reader, ignoring case; any other name is read as an
					// encrypted catalog.
					if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
					{
						options.GetOptionValues().TryGetValue("language", out var language);
						catalog = MelradexMessageCatalog.GetMessagesFromCatalog(stream, language);
					}
					else if (path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
					{
						// Rereads the file by path rather than from the open stream;
						// File.ReadAllLines also splits at bare line feeds, and the lines are
						// rejoined with CRLF.
						catalog = MelradexMessageCatalog.GetMessageCatalogFromText(string.Join("\r\n", File.ReadAllLines(path)));
					}
					else
					{
						catalog = MelradexMessageCatalog.GetMessageCatalogFromEncryptedStream(stream);
					}
				}

				LocalizationProvider.Create(new MessagesProvider(catalog));
			}

			if (options.HasOption("help"))
			{
				System.Console.WriteLine(options.UsageString());
				return 0;
			}

			if (!options.ReadCommandLineOptions(options))
			{
				System.Console.WriteLine(options.UsageString());
				return 1;
			}

			var items = StringExtensions.Split(options.Items, options.Delimiter).ToList();
			items.Sort(new AlphaNumericComparer());
			// With -items x10;;x9;;x1.5;;b and -delimiter ;; the sort gives b, x1.5, x9, x10, and
			// the reverse gives x10, x9, x1.5, b.
			if (options.Order == SortOrder.Descending)
			{
				items.Reverse();
			}

			// Without -top every item is printed, and a count above the item count also prints
			// them all.
			foreach (var item in items.Take(options.Top ?? items.Count))
			{
				System.Console.WriteLine(item);
			}

			return 0;
		}
	}
}
