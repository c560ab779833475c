using System;
// Project
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Plugins.Serialization
{
	/// <summary>
	/// Represents an asset before deserialization, since deserialization needs to happen on the main thread.
	/// </summary>
	public class ShallowAsset
	{
		public string Guid;
		public string AssetFilename;
		public AssetTypes AssetType;
		/// <summary>
		/// Holds the raw data until it can be deserialized on the main thread.
		/// </summary>
		public object Object;
	}
}
