/*
 * Loading process that passes its metadata to LoadAssetProcessBase and adds no loading behaviour
 * of its own.
 */
using Daltavio.Processes;
using UnityEngine;
using GLTFast;
using Text = System.Text;

namespace WorldBuilder.AssetManagment
{
    public class LoadAssetFromDriveProcess : LoadAssetProcessBase
    {
        public const LoadAssetFromDriveProcess DEFAULT_LOAD_PROCESS = null;
        public LoadAssetFromDriveProcess(AssetMetaData metaData) : base(metaData) { }
    }
}
