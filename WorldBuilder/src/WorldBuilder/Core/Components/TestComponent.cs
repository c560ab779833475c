/*
 * A minimal data component that reports no asset references and only logs a fixed message after
 * deserialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    public class TestComponent : DataComponentBase
    {
        public override List<string> GetAssetReferences()
        {
            return new List<string>();
        }

        public override void AfterDeserialization()
        {
            Debug.Log("AfterDeserializationFromTestComponent");
        }
    }
}
