/*
 * Holds a VRML template and its placeholder keys, and fills placeholders by plain string
 * replacement, calling InsertData once per key. MULTIUSER_PROTOCOL can be replaced with
 * VRML_MULTIUSER_PROTOCOL. Its own address and port keys then need filling in a later pass.
 */
using System;

namespace WorldBuilder.Core.Vrml
{
    /// <summary>
    /// Provides access to the vrml template strings.
    /// </summary>
    public static class VrmlGenerator
    {
        public const string VRML_FILE_ENDING = ".vrml";
        /// <summary>
        /// The domain appears twice in the template, in rootDomain and in locationPath, and one
        /// Replace fills both.
        /// </summary>
        public const string DOMAIN_KEY = "%DOMAIN%";
        public const string LOCATION_FILE_NAME = "%LOCATION_FILE_NAME%";
        public const string CREATOR_NAME = "%CREATOR_NAME%";
        public const string CREATOR_LEGAL_NOTICE_KEY = "%CREATOR_LEGAL_NOTICE%";
        public const string CREATOR_COPYRIGHT_KEY = "%CREATOR_COPYRIGHT%";
        public const string MULTIUSER_PROTOCOL = "%MULTIUSER_PROTOCOL%";
        public const string MULTIUSER_ADDRESS = "%MULTIUSER_ADDRESS%";
        public const string MULTIUSER_PORT = "%MULTIUSER_PORT%";
        public const string NAME = "%NAME%";
        public const string DESCRIPTION = "%DESCRIPTION%";

        public const string VRML_ORIGINAL = "<vrml version=\"2.0\">\r\n" +
            "<rootDomain>%DOMAIN%</rootDomain>\r\n" +
            "<creatorInfo>\r\n" +
            "<name>%CREATOR_NAME%</name>\r\n" +
            "<legalNotice type=\"Text\">%CREATOR_LEGAL_NOTICE%</legalNotice>\r\n" +
            "<copyright>%CREATOR_COPYRIGHT%</copyright>\r\n" +
            "</creatorInfo>\r\n" +
            "<protocol name=\"WORLD_BUILDER_PROTOCOL\" version=\"1\">\r\n" +
            "<locationPath>%DOMAIN%/%LOCATION_FILE_NAME%</locationPath>\r\n" +
            "</protocol>\r\n" +
            " \r\n" +
            "    %MULTIUSER_PROTOCOL%\r\n" +
            "<protocol name=\"META_INFO\" version=\"1\" optional=\"true\">\r\n" +
            "<name>%NAME%</name>\r\n" +
            "<description>%DESCRIPTION%</description>\r\n" +
            "</protocol>\r\n" +
            "</vrml>";

        /// <summary>
        /// Inserted in place of MULTIUSER_PROTOCOL. Replacing that key with an empty string instead
        /// leaves the template without this block.
        /// </summary>
        public const string VRML_MULTIUSER_PROTOCOL = "<protocol name=\"HMUS\">\r\n" +
            "<host>%MULTIUSER_ADDRESS%</host>\r\n" +
            "<port>%MULTIUSER_PORT%</port>\r\n" +
            "</protocol>\r\n" +
            " \r\n";

        public static string InsertData(string original, string key, string value)
        {
            // Drops one trailing slash or backslash from the domain, so locationPath gets a single
            // separator: "host/" becomes "host", giving "host/file". Only one character is
            // removed, so "host//" stays "host/".
            if (key == DOMAIN_KEY && !String.IsNullOrEmpty(value) && (value.EndsWith('/') || value.EndsWith('\\')))
            {
                value = value.Substring(0, value.Length - 1);
            }

            // Replaces every occurrence; a null value removes the key, because String.Replace
            // treats a null new value as empty.
            return original.Replace(key, value);
        }
    }
}
