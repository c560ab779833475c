/*
 * Selects the given GameObjects, or deselects all, optionally without the changed callback.
 */
namespace WorldBuilder.Editor
{
    public interface IWorldEditor
    {
        public void SelectObjects(UnityEngine.GameObject[] objects);
        public void DeselectAll(bool invokeChangedCallback = true);
    }
}
