using System.Text.RegularExpressions;

namespace WorldBuilder.Misc
{
    public static class Validator
    {
        /// <summary>
        /// Check if a email if valid. Empty strings are invalid by default.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            var expression = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$", RegexOptions.IgnoreCase);

            if (!string.IsNullOrEmpty(email) && expression.IsMatch(email))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shortcut for a non empty or null test in the form or credentials.
        /// </summary>
        public static bool IsNotNullAndEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Shortcut for a non empty password test for credential forms.
        /// </summary>
        public static bool IsPassword(string password)
        {
            // Check if password is empty.
            return !string.IsNullOrEmpty(password);
        }

        /// <summary>
        /// Checks if a given folder name is valid on supported target operating systems.<br/>
        /// Checks include:<br/>
        /// - all invalid chars for all operating systems including :?*"&lt;&gt;|\/<br/>
        /// - invalid 8.3 path names - CON, PRN, AUX, NUL, COM[1-9], LPT[1-9]<br/>
        /// - max folder name = 255 chars<br/>
        /// - folder name should not start with " " or end with " ".
        /// </summary>
        public static bool IsValidFolderName(string folderName)
        {
            // Invalid folder characters include:
            // WINDOWS: printable ascii 32-255
            // LINUX: 0x0
            // MAC: 0x0, ':'
            foreach (char eachChar in folderName)
            {
                if (System.Array.IndexOf(System.IO.Path.GetInvalidFileNameChars(), eachChar) >= 0 || ":?*\"<>|\\/".IndexOf(eachChar) >= 0)
                {
                    return false;
                }
            }

            // Max foldername length
            // WINDOWS: 255
            // LINUX: 255
            // MAC: 255
            const int maxFolderNameLength = 255;
            // Counts UTF-16 chars, so a name of 255 characters passes and 256 fails.
            if (folderName.Length > maxFolderNameLength)
            {
                return false;
            }

            // Not starting with " " or ending with " ".
            if (folderName.StartsWith(" ") || folderName.EndsWith(" "))
            {
                return false;
            }

            // invalid 8.3 path names
            // WINDOWS: CON, PRN, AUX, NUL, COM[1-9], LPT[1-9]
            // LINUX: none
            // MAC: none
            const string reservedNamePattern = @"^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])$";
            // Matches the whole name only, so "CON" and "con" fail but "CON.txt" or "CONSOLE"
            // pass.
            if (Regex.IsMatch(folderName, reservedNamePattern, RegexOptions.IgnoreCase))
            {
                return false;
            }

            return true; // if you made it to the end safely with your mind in tact, congrats!
        }
    }
}
