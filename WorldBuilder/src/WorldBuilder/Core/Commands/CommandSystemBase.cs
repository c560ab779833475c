/*
 * A singleton base for the component that runs commands. The first instance to wake becomes
 * Instance, which Command.Execute calls, and subclasses define ExecuteCommand.
 */
using UnityEngine;
using WorldBuilder.Plugins;

namespace WorldBuilder.Core.Commands
{
    public abstract class CommandSystemBase : MonoBehaviour
    {
        public static CommandSystemBase Instance { get; private set; } = null;

        private void Awake()
        {
            if (Instance == null) Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public abstract void ExecuteCommand(Command command);
    }
}
