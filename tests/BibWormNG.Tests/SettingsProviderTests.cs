/*
 * Checks that SettingsProvider reads a config written by TestFiles.WriteConfig: the connection
 * string and plugin path with %APPDIR% expanded, a category's flags, description and bookcard
 * labels, and lookups of bindings, formats, languages and currencies, which give null when nothing
 * matches.
 */
using System;
using System.IO;
using BibWormNG.APILibrary;
using Xunit;

namespace BibWormNG.Tests
{
    public class SettingsProviderTests
    {
        [Fact]
        public void ReadsEveryKindOfEntryAndExpandsPlaceholders()
        {
            string folder = TestFiles.NewFolder();
            SettingsProvider settings = new SettingsProvider(TestFiles.WriteConfig(folder, "Data Source=%APPDIR%/x.db"));

            // %APPDIR% is expected to become the current directory, not the program folder.
            Assert.Equal("Data Source=" + Environment.CurrentDirectory + "/x.db", settings.DefaultDatabaseConnectionString);
            Assert.Equal(Environment.CurrentDirectory + "/search.dll", settings.DesktopSearchPlugin);
            Assert.Equal("code", ((ISettingsProvider)settings).CurrencyDisplayOptions);

            Category book = settings.GetCategory("Book");
            Assert.Equal("A whole book", book.Description);
            Assert.True(book.DisplayTitle);
            Assert.False(book.DisplayURL);
            // The labels are joined with spaces so one comparison checks all four in order.
            Assert.Equal("By: Called: Place: When:", book.BookcardLabel1 + " " + book.BookcardLabel2 + " " + book.BookcardLabel3 + " " + book.BookcardLabel4);
            Assert.Equal("boards", settings.GetBinding("Hardcover").Description);
            Assert.Equal("large", settings.GetFormat("Quarto").Description);
            Assert.Equal("German", settings.GetLanguage("de").Name);
            Assert.Equal("E", settings.GetCurrency("EUR").Symbol);
        }

        [Fact]
        public void GivesNullForAnUnknownNameOrCode()
        {
            SettingsProvider settings = new SettingsProvider(TestFiles.WriteConfig(TestFiles.NewFolder(), ""));

            Assert.Null(settings.GetCategory("Film"));
            Assert.Null(settings.GetBinding("Spiral"));
            Assert.Null(settings.GetFormat("Folio"));
            // German is present in the config as a language name, so this null shows that the
            // lookup goes by code; Euro does the same for currencies.
            Assert.Null(settings.GetLanguage("German"));
            Assert.Null(settings.GetCurrency("Euro"));
        }
    }
}
