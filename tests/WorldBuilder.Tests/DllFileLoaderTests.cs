/*
 * Checks that DllFileLoader returns an embedded resource's text exactly, with its line feeds and
 * non-ASCII letters intact.
 */
using WorldBuilder.Misc;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Reading an embedded text resource.
    /// </summary>
    public class DllFileLoaderTests
    {
        #region Methods
        [Fact]
        public void LoadTextFileReadsAnEmbeddedResource()
        {
            var text = DllFileLoader.LoadTextFile(typeof(DllFileLoaderTests).Assembly, "WorldBuilder.Tests.Resources.EmbeddedText.txt");

            Assert.Equal("Embedded line one\nzweite Zeile äöü\n", text);
        }
        #endregion
    }
}
