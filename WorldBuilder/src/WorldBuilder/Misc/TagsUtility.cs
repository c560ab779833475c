using System.Collections.Generic;

namespace WorldBuilder.Misc
{
    public static class TagsUtility
    {
        /// <summary>
        /// returns true if the tags is strictly equal (tag1.Count == tag2.Count && All tags1 are in tags2).
        /// </summary>
        public static bool IsEqual(HashSet<string> tags1, HashSet<string> tags2)
        {
            // Unequal counts cannot be equal sets, so the loop is skipped.
            if(tags1.Count != tags2.Count)
            {
                return false;
            }
            foreach(var tag1 in tags1)
            {
                if(!tags2.Contains(tag1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks if the content of tags are completly contained in containerTags.
        /// </summary>
        /// <param name="containerTags"> If Count = 0 returns true.</param>
        /// <param name="tags"> If Count = 0 returns true.</param>
        public static bool IsContainedIn(HashSet<string> containerTags, HashSet<string> tags)
        {
            // A larger tag set can never be a subset, so this returns early.
            if(containerTags.Count < tags.Count)
            {
                return false;
            }
            foreach(var entry in tags)
            {
                if(!containerTags.Contains(entry))
                {
                    return false;
                }
            }

            return true;
        }

        /// <returns> True if there is a Tag in both Sets</returns>
        public static bool HasOverlap(HashSet<string> tags1, HashSet<string> tags2)
        {
            // Returns false when either set is empty.
            foreach (var tag1 in tags1)
            {
                if (tags2.Contains(tag1))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
