/*
 * Checks TagsUtility's set comparisons on tags written as comma lists. Equality ignores order,
 * containment needs every tag of the second set in the first, and overlap needs one shared tag.
 */
using System.Collections.Generic;

using WorldBuilder.Misc;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Comparing tag sets.
    /// </summary>
    public class TagsUtilityTests
    {
        #region Methods
        [Theory]
        [InlineData("a,b", "b,a", true)]
        [InlineData("a,b", "a,c", false)]
        [InlineData("a", "a,b", false)]
        public void IsEqualNeedsTheSameTags(string first, string second, bool expected)
        {
            Assert.Equal(expected, TagsUtility.IsEqual(Tags(first), Tags(second)));
        }

        [Theory]
        [InlineData("a,b,c", "c,a", true)]
        [InlineData("a,b", "a,d", false)]
        [InlineData("a", "a,b", false)]
        [InlineData("a", "", true)]
        public void IsContainedInNeedsEveryTagInTheContainer(string container, string tags, bool expected)
        {
            // The last row gives an empty tag set, which counts as contained in any container.
            Assert.Equal(expected, TagsUtility.IsContainedIn(Tags(container), Tags(tags)));
        }

        [Theory]
        [InlineData("a,b", "c,b", true)]
        [InlineData("a,b", "c,d", false)]
        [InlineData("", "a", false)]
        public void HasOverlapNeedsOneSharedTag(string first, string second, bool expected)
        {
            Assert.Equal(expected, TagsUtility.HasOverlap(Tags(first), Tags(second)));
        }

        private static HashSet<string> Tags(string list)
        {
            // Splitting an empty string would give one empty tag, so an empty list becomes an
            // empty set instead.
            return list.Length == 0 ? new HashSet<string>() : new HashSet<string>(list.Split(','));
        }
        #endregion
    }
}
