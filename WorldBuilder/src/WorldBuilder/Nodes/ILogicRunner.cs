/*
 * Exposes whether the logic runner is currently running.
 */
namespace WorldBuilder.Nodes
{
    public interface ILogicRunner
    {
        public bool IsRunning { get; }
    }
}
