using UnityEngine;
using WorldBuilder.Plugins;

namespace WorldBuilder.Core.Commands
{
    /// <summary>
    /// The scene's command system: runs each executed command with the builder's reference provider.
    /// </summary>
    public class CommandSystem : CommandSystemBase
    {
        #region Properties
        /// <summary>
        /// Handed to every command's Do; set by the start.
        /// </summary>
        public IReferenceProvider ReferenceProvider { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Runs the command's Do with the reference provider; a command that reports failure is logged.
        /// </summary>
        public override void ExecuteCommand(Command command)
        {
            if (!command.Do(ReferenceProvider))
            {
                Debug.LogWarning($"Command [{command.GetType()}] did not succeed.");
            }
        }
        #endregion
    }
}
