/*
 * Checks that VrmlGenerator.InsertData replaces a key in a template with a value.
 */
using WorldBuilder.Core.Vrml;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Filling the VRML template.
    /// </summary>
    public class VrmlGeneratorTests
    {
        #region Methods
        [Fact]
        public void InsertDataFillsEveryOccurrence()
        {
            // The domain key occurs more than once in the template, so both rootDomain and the
            // start of locationPath must be filled.
            var vrml = VrmlGenerator.InsertData(VrmlGenerator.VRML_ORIGINAL, VrmlGenerator.DOMAIN_KEY, "https://example.org");
            vrml = VrmlGenerator.InsertData(vrml, VrmlGenerator.LOCATION_FILE_NAME, "hall.loc");

            Assert.Contains("<rootDomain>https://example.org</rootDomain>", vrml);
            Assert.Contains("<locationPath>https://example.org/hall.loc</locationPath>", vrml);
            Assert.DoesNotContain(VrmlGenerator.DOMAIN_KEY, vrml);
        }

        /// <summary>
        /// A trailing slash or backslash is dropped only for the domain key; NAME keeps its slash,
        /// and an empty domain stays empty.
        /// </summary>
        [Theory]
        [InlineData(VrmlGenerator.DOMAIN_KEY, "https://example.org/", "https://example.org")]
        [InlineData(VrmlGenerator.DOMAIN_KEY, "https://example.org\\", "https://example.org")]
        [InlineData(VrmlGenerator.NAME, "Hall/", "Hall/")]
        [InlineData(VrmlGenerator.DOMAIN_KEY, "", "")]
        public void OnlyTheDomainDropsOneTrailingSlash(string key, string value, string expected)
        {
            // Brackets around the key show that the text around it stays unchanged.
            Assert.Equal("[" + expected + "]", VrmlGenerator.InsertData("[" + key + "]", key, value));
        }
        #endregion
    }
}
