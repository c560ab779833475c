using System.IO;
using System.Reflection;

namespace WorldBuilder.Misc
{
    /// <summary>
    /// Utility class to load a file, which has been marked with BuildAction: Embedded ressource, into a string.
    /// </summary>
    public static class DllFileLoader
    {
        #region Methods
        /// <summary>
        /// Loads the content of a embedded file.
        /// </summary>
        /// <param name="assembly"> The assembly which contains the file.</param>
        /// <param name="fileName"> The logical filename of the embedded file. Most times namespace + filename.</param>
        public static string LoadTextFile(Assembly assembly, string fileName)
        {
            // A wrong resource name gives a null stream, which makes the StreamReader constructor
            // throw.
            using (var stream = assembly.GetManifestResourceStream(fileName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
        #endregion
    }
}
