using System;
using System.IO;

using Daltavio.Processes;
using UnityEngine;
using WorldBuilder.Plugins;

using Xunit;

namespace WorldBuilder.Tests
{
    /// <summary>
    /// Tests that touch the engine run one at a time: the stand-in's frame loop and the scene singletons are static.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    /// <summary>
    /// The builder started once for the whole test run, as the example starts it, with the demo plugin set up.
    /// </summary>
    internal static class Builder
    {
        #region Properties
        public static ReferenceProvider Provider
        {
            get
            {
                if (s_Provider == null)
                {
                    s_Provider = new GameObject("WorldBuilder").AddComponent<ReferenceProvider>();
                    foreach (var plugin in s_Provider.Plugins)
                        StepUntil(() => plugin.SetupProcess.IsFinished());
                }
                return s_Provider;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Steps the frame loop until done holds; fails the test when it still doesn't after maxFrames.
        /// </summary>
        public static void StepUntil(Func<bool> done, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                Engine.Step();
            Assert.True(done(), $"not done after {maxFrames} frames");
        }

        /// <summary>
        /// Starts the process and steps until it has finished.
        /// </summary>
        public static void Run(Process process)
        {
            process.Start();
            StepUntil(process.IsFinished);
        }

        /// <summary>
        /// What the engine's Debug writes to the console while the action runs.
        /// </summary>
        public static string CaptureLog(Action action)
        {
            TextWriter original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString();
        }
        #endregion
        #region Fields
        private static ReferenceProvider s_Provider = null;
        #endregion
    }
}
