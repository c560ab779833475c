/*
 * Two read-only flags: IsInLocationView and IsInLocationViewWorkSpace.
 */
namespace WorldBuilder.Core
{
    public interface IMouseHandler
    {
        public bool IsInLocationViewWorkSpace { get; }
        public bool IsInLocationView { get; }
    }
}
