/*
 * Checks TextData's CSV text tables: a header row names the language columns and the current UI
 * culture picks the column. The helper restores the culture after each lookup.
 */
using System.Globalization;

using WorldBuilder.Core.Components;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Localized text tables. In the engine collection: TextData parses through one shared temp file.
    /// </summary>
    [Collection("Engine")]
    public class TextDataTests
    {
        #region Methods
        [Fact]
        public void GetTextGivesTheSystemLanguagesText()
        {
            // The comment column sits between the key and the languages and must not be taken as a
            // language.
            const string table = "key,comment,English,German\nGREETING,hi,Hello,Hallo\nFAREWELL,bye,Bye,Tschuess\n";

            Assert.Equal("Bye", GetText("en-US", table, "FAREWELL"));
            Assert.Equal("Tschuess", GetText("de-DE", table, "FAREWELL"));
            // A language without a column gets the English text.
            Assert.Equal("Bye", GetText("es-ES", table, "FAREWELL"));
        }

        [Theory]
        [InlineData("GREETING,Hello,", "Hello")]
        [InlineData("GREETING,,", "GREETING")]
        public void GetTextFallsBackToEnglishThenTheKey(string row, string expected)
        {
            // An empty German cell falls back to English; when English is empty too, the key
            // itself comes back.
            Assert.Equal(expected, GetText("de-DE", "key,English,German\n" + row + "\n", "GREETING"));
        }

        [Fact]
        public void TextWithoutATableHeaderIsKeptWhole()
        {
            const string text = "Welcome, visitor.\nEnjoy the hall.";

            // The first line holds a comma yet does not count as a header, so every key gets the
            // whole text.
            Assert.Equal(text, GetText("en-US", text, "anything"));
        }

        private static string GetText(string culture, string csv, string key)
        {
            var previous = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(culture);
                var textData = new TextData();
                textData.AssignValue(csv);
                return textData.GetText(key);
            }
            finally
            {
                // Restoring in finally keeps a failed assertion from leaving the culture changed
                // for other tests.
                CultureInfo.CurrentUICulture = previous;
            }
        }
        #endregion
    }
}
