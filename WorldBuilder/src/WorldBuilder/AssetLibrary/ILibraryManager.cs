/*
 * Holds asset library products: add one, search by asset types and a term, refresh, check
 * membership by Guid, and report the library folder path.
 */
using System;
using System.Collections.Generic;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.AssetLibrary
{
    public interface ILibraryManager
    {
        public void AddLibraryProduct(AssetLibraryProduct product);

        public List<AssetLibraryProduct> Search(List<AssetTypes> assetTypes, string searchTerm);
        public string LibraryFolderPath { get; }
        public void Refresh();

        public bool IsInLibrary(Guid id);
    }
}
