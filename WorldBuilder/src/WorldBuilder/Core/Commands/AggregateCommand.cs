/*
 * An undoable command that can absorb later commands through TryCombine; MarkAsCompleted sets
 * IsComplete, and no member here resets it.
 */
using UnityEngine;
using WorldBuilder.Plugins;

namespace WorldBuilder.Core.Commands
{
    public abstract class AggregateCommand : UndoableCommand
    {
        public bool IsComplete { get => m_IsComplete; }
        public void MarkAsCompleted() => m_IsComplete = true;
        private bool m_IsComplete = false;
        public abstract bool TryCombine(IReferenceProvider referenceProvider, AggregateCommand command);
    }
}
