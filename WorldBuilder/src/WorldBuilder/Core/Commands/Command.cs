/*
 * Execute passes the command to the registered CommandSystemBase, and does nothing when none
 * exists.
 */
using WorldBuilder.Plugins;

namespace WorldBuilder.Core.Commands
{
    public abstract class Command
    {
        abstract public bool Do(IReferenceProvider referenceProvider);

        public void Execute()
        {
            CommandSystemBase.Instance?.ExecuteCommand(this);
        }
    }
}
