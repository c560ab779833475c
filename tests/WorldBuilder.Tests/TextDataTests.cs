using System.Globalization;

using WorldBuilder.Core.Components;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// A10: localized text tables. In the engine collection: TextData parses through one shared temp file.
    /// </summary>
    [Collection("Engine")]
    public class TextDataTests
    {
        #region Methods
        [Fact]
        public void GetTextGivesTheSystemLanguagesText()
        {
            var english = GetText("en-US", "key,English,German\nGREETING,Hello,Hallo\nFAREWELL,Bye,Tschuess\n", "FAREWELL");
            var german = GetText("de-DE", "key,English,German\nGREETING,Hello,Hallo\nFAREWELL,Bye,Tschuess\n", "FAREWELL");

            Assert.Equal("Bye", english);
            Assert.Equal("Tschuess", german);
        }

        [Theory]
        [InlineData("GREETING,Hello,", "Hello")]
        [InlineData("GREETING,,", "GREETING")]
        public void GetTextFallsBackToEnglishThenTheKey(string row, string expected)
        {
            Assert.Equal(expected, GetText("de-DE", "key,English,German\n" + row + "\n", "GREETING"));
        }

        [Fact]
        public void TextWithoutATableHeaderIsKeptWhole()
        {
            const string text = "Welcome, visitor.\nEnjoy the hall.";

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
                CultureInfo.CurrentUICulture = previous;
            }
        }
        #endregion
    }
}
