/*
 * A command that can also reverse its effect through Undo.
 */
using WorldBuilder.Plugins;

namespace WorldBuilder.Core.Commands
{
    public abstract class UndoableCommand : Command
    {
        public abstract bool Undo(IReferenceProvider referenceProvider);
    }
}
