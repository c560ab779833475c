/*
 * Rebuilds one VisualObjectData asynchronously, or every object using a given asset Guid;
 * OnReinstantiationComplete carries the rebuilt VisualObjectData.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Core.Components;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Core
{
    public interface IObjectReinstantiator
    {
        public Task Reinstantiate(VisualObjectData visualObject);

        public event System.Action<VisualObjectData> OnReinstantiationComplete;
        public void ReinstantiateObjectsThatUseAsset(System.Guid assetGuid);
    }
}
