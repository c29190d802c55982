/*
 * Loads atlases from asset bundles on first request and caches them by enum, then points the given
 * sprites at the atlas and calls back. A request for an atlas already cached completes at once
 * without loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Atlases loaded on demand from ArtRes bundles and shared by every prefab that asks.
public class DynamicAtlasProvider
{
    private static DynamicAtlasProvider instance = new DynamicAtlasProvider();
    public static DynamicAtlasProvider Instance { get { return instance; } }

    private Dictionary<DynamicAtlasEnum, UIAtlas> atlases = new Dictionary<DynamicAtlasEnum, UIAtlas>();

    public void ProvideAtlasForPrefab(DynamicAtlasEnum atlasEnum, GameObject prefab, UISprite[] sprites, Action callback)
    {
        UIAtlas atlas;
        if (atlases.TryGetValue(atlasEnum, out atlas))
        {
            SetAtlas(atlas, sprites, callback);
            return;
        }
        // The path comes from the enum name, so Building gives Atlas/Building.unity3d.
        ArtResManager.LoadAtlasRes("Atlas/" + atlasEnum + ".unity3d", delegate(string error, string text, AssetBundle bundle)
        {
            if (bundle == null)
            {
                Debug.LogWarning("ProvideAtlasForPrefab : Error : " + error + "  " + atlasEnum);
                // On a failed load only the warning is logged; the sprites and callback are left
                // untouched.
                return;
            }
            // Rechecked so a request that began loading before the atlas was cached reuses the
            // cached entry instead of calling Add with a duplicate key.
            if (!atlases.TryGetValue(atlasEnum, out atlas))
            {
                atlas = (bundle.Load(atlasEnum.ToString(), typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                atlases.Add(atlasEnum, atlas);
            }
            // The prefab may be gone by the time its atlas arrives.
            if (prefab != null)
                SetAtlas(atlas, sprites, callback);
        });
    }

    private void SetAtlas(UIAtlas atlas, UISprite[] sprites, Action callback)
    {
        foreach (UISprite sprite in sprites)
            sprite.atlas = atlas;
        // callback must be non-null; it runs after every sprite has been given the atlas.
        callback();
    }
}
