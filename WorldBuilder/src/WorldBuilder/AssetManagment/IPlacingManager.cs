/*
 * Places an asset at a world position or under a parent object, and saves placing slots.
 */
using UnityEngine;

namespace WorldBuilder.AssetManagment
{
    public interface IPlacingManager
    {
        public void SavePlacingSlots();

        public void TryPlacingAndTryApply(Asset asset, Vector3 position);
        public void TryPlacingAndTryApply(Asset asset, GameObject parent);

    }
}
