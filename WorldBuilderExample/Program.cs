using System;
using System.Threading;

using UnityEngine;

using WorldBuilder.Plugins;

namespace WorldBuilderExample
{
    /// <summary>
    /// The host: makes the scene object with the builder's start component and runs the frame loop until Ctrl+C.
    /// </summary>
    public static class Program
    {
        #region Methods
        /// <summary>
        /// Starts the builder (it loads the plugins in the Plugins folder beside the program) and runs frames
        /// about 60 times a second until stopped.
        /// </summary>
        public static void Main()
        {
            bool stopped = false;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped = true;
            };

            new GameObject("WorldBuilder").AddComponent<ReferenceProvider>();
            Engine.Run(() =>
            {
                Thread.Sleep(FRAME_MILLISECONDS);
                return stopped;
            });
        }
        #endregion

        #region Fields
        private const int FRAME_MILLISECONDS = 16;
        #endregion
    }
}
