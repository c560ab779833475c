// Stand-in for UnityEngine.Debug (Unity engine): log messages written to the console (standard output), warnings
// and errors prefixed "Warning: " and "Error: ".
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes log messages to the console.
    /// </summary>
    public static class Debug
    {
        #region Methods
        /// <summary>
        /// Logs a message.
        /// </summary>
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Logs a warning, prefixed "Warning: ".
        /// </summary>
        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        /// <summary>
        /// Logs an error, prefixed "Error: ".
        /// </summary>
        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        /// <summary>
        /// Logs an exception (type, message and stack trace), prefixed "Error: ".
        /// </summary>
        public static void LogException(Exception exception)
        {
            Console.WriteLine("Error: " + exception);
        }
        #endregion
    }
}
