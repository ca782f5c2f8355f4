using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace TileGeneratorSubSystem
{
    /* (AssetGenerator) Loads the tile pieces of one theme through Addressables (label = theme name)
     * and keeps them by prefab name ("Floor", "Wall", "Platform") for the TileGenerator */
    public class AssetGenerator
    {
        public event EventHandler ThemeLoadDone;

        private Dictionary<string, GameObject> pieces;

        public AssetGenerator(string theme)
        {
            Addressables.LoadAssetsAsync<GameObject>(theme, null).Completed += LoadDone;
        }

        private void LoadDone(AsyncOperationHandle<IList<GameObject>> handle)
        {
            // pieces stays null until the load completes, so GetPiece returns null until then.
            pieces = new Dictionary<string, GameObject>();
            foreach (GameObject piece in handle.Result)
            {
                // If two prefabs share a name, the later one replaces the earlier.
                pieces[piece.name] = piece;
            }
            // Raised only after pieces is filled, so handlers can call GetPiece at once.
            ThemeLoadDone?.Invoke(this, EventArgs.Empty);
        }

        /* (GetPiece) The loaded piece of that name, or null while the theme is loading */
        public GameObject GetPiece(string name)
        {
            GameObject piece = null;
            pieces?.TryGetValue(name, out piece);
            return piece;
        }
    }
}
