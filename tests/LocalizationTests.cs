/*
 * Checks the static localization provider and the dictionary-backed messages provider. xUnit makes
 * a new class instance for each test, so Dispose runs after each one and clears the provider,
 * keeping a catalog from leaking into the next test.
 */
using System;
using System.Collections.Generic;
using Melradex.Software.Shared.Cad.Common.Localization;
using Xunit;

namespace Melradex.Software.Shared.Cad.Common.Tests
{
	// Every test that touches the static LocalizationProvider.Current stays in this class.
	public class LocalizationTests : IDisposable
	{
		public void Dispose()
		{
			LocalizationProvider.Clear();
		}

		[Fact]
		public void ProviderAnswersFromCatalogAndDefaultAfterClear()
		{
			LocalizationProvider.Create(new MessagesProvider(new Dictionary<int, string> { { 1, "Hallo {0}" }, { 2, "Welt" } }));
			var current = LocalizationProvider.Current;
			Assert.Equal("Hallo Anna", current.GetLocalizedMelradexMessage(1, "Hello {0}", "Anna"));
			// An id missing from the catalog gives "Oops: " and the id, while the id -1 on the
			// next line formats the default text.
			Assert.Equal("Oops: 3", current.GetLocalizedMelradexMessage(3, "Hello"));
			Assert.Equal("Hello Anna", current.GetLocalizedMelradexMessage(-1, "Hello {0}", "Anna"));
			// Each numbered token is replaced by the raw catalog text, which is not formatted, so
			// {0} stays.
			Assert.Equal("Hallo {0}, Welt!", current.GetLocalizedMelradexNumberedString("#MELRADEX-1-#, #MELRADEX-2-#!"));

			LocalizationProvider.Clear();
			// After Clear, the default provider leaves the tokens untouched.
			Assert.Equal("#MELRADEX-1-# x", LocalizationProvider.Current.GetLocalizedMelradexNumberedString("#MELRADEX-1-# x"));
		}

		[Fact]
		public void MessagesProviderKeepsCallersCatalog()
		{
			var catalog = new Dictionary<int, string> { { 1, "Hallo" } };
			var provider = new MessagesProvider(catalog);
			provider.SetMessageCatalog(catalog);
			Assert.True(provider.TryGetMessage(1, out var message));
			Assert.Equal("Hallo", message);
			// Setting a new catalog does not empty the dictionary given before.
			provider.SetMessageCatalog(new Dictionary<int, string>());
			Assert.Single(catalog);
		}

		[Fact]
		public void DefaultProviderFormatsOnlyWithArgs()
		{
			var current = LocalizationProvider.Current;
			Assert.Equal("The option -{0} is not optional.", current.GetLocalizedMelradexMessage(60235, "The option -{0} is not optional."));
			// Placeholders are filled only when arguments are passed.
			Assert.Equal("The option -items is not optional.", current.GetLocalizedMelradexMessage(60235, "The option -{0} is not optional.", "items"));
		}
	}
}
