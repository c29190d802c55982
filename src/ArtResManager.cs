/*
 * Loads asset bundles from StreamingAssets and shares them by path. LoadBundle is the single
 * loader. A path that is already loaded answers at once. A path that is still loading adds the
 * caller to the waiting callback chain. Otherwise one WWW read runs, and every waiting callback
 * gets either the error or the text and bundle. LoadHeroImage builds on this: it keeps each hero
 * texture in its own cache and unloads the hero bundle once the texture is taken out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ArtResManager
{
    public const string Activity_Res_Path = "Atlas/Activity.unity3d";
    public const string Battle_Res_Path = "Atlas/Battle.unity3d";
    public const string LessUsed_Res_Path = "Atlas/LessUsed.unity3d";
    public const string Main_Res_Path = "Atlas/Main.unity3d";
    public const string MainGray_Res_Path = "Atlas/MainGray.unity3d";
    public const string Person_Res_Path = "Atlas/Person.unity3d";
    public const string PersonAnimation_Res_Path = "Atlas/PersonAnimation.unity3d";
    public const string Resource_Res_Path = "Atlas/Resource.unity3d";
    public const string StableUse_Res_Path = "Atlas/StableUse.unity3d";
    public const string Task_Res_Path = "Atlas/Task.unity3d";
    public const string VIP_Res_Path = "Atlas/VIP.unity3d";
    public const string FZL2JW_Res_Path = "Font/FZL2JW.unity3d";
    public const string LTCHJ_Res_Path = "Font/LTCHJ.unity3d";
    public const string LTHJ_Res_Path = "Font/LTHJ.unity3d";
    public const string loginMain_Res_Path = "Texture/login_main.unity3d";
    private const string Hero_Res_Folder = "Hero/";
    private const string ArtResFolder = "ArtRes/";

    // A bundle may be loaded once at a time: loaded bundles are shared, and callers asking while
    // a load runs wait for it.
    private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
    private static Dictionary<string, Action<string, string, AssetBundle>> pendingLoads = new Dictionary<string, Action<string, string, AssetBundle>>();
    private static Dictionary<string, Texture> heroTextures = new Dictionary<string, Texture>();

    // path is relative to StreamingAssets.
    public static void LoadAssetBundle(string path, Action<string, string, AssetBundle> callback)
    {
        // The load runs on CoroutineTool, so when the file has to be read, the callback comes in a
        // later frame.
        CoroutineTool.DoCoroutine(LoadBundle(path, callback));
    }

    public static void LoadAtlasRes(string path, Action<string, string, AssetBundle> callback)
    {
        LoadAssetBundle(ArtResFolder + path, callback);
    }

    /// <summary>
    /// Returns the enumerator without starting it, so the caller must run or yield on it for
    /// anything to happen.
    /// </summary>
    public static IEnumerator LoadFirstRequiredData(string path, Action<string, string, AssetBundle> callback)
    {
        return LoadBundle(ArtResFolder + path, callback);
    }

    public static void UnloadAtlasRes(string path, AssetBundle bundle, bool unloadAllLoadedObjects = false)
    {
        // The key gets the same ArtRes/ prefix that LoadAtlasRes adds, so path must be given
        // exactly as it was to LoadAtlasRes.
        loadedBundles.Remove(ArtResFolder + path);
        bundle.Unload(unloadAllLoadedObjects);
    }

    // The flag's meaning is not known from the one caller, which passes false; it is not used.
    public static void LoadHeroImage(string spriteName, UITexture target, bool flag)
    {
        Texture texture;
        if (heroTextures.TryGetValue(spriteName, out texture))
        {
            target.mainTexture = texture;
            return;
        }
        CoroutineTool.DoCoroutine(LoadFirstRequiredData(Hero_Res_Folder + spriteName + ".unity3d", delegate(string error, string text, AssetBundle bundle)
        {
            // Callers that waited on the same load find the texture already taken out and the
            // bundle unloaded.
            if (!heroTextures.TryGetValue(spriteName, out texture))
            {
                if (bundle == null)
                {
                    Debug.LogWarning("LoadHeroImage : Error : " + error + "  " + spriteName);
                    return;
                }
                texture = bundle.Load(spriteName, typeof(Texture)) as Texture;
                heroTextures.Add(spriteName, texture);
                // With the texture cached, the bundle leaves the shared cache and is unloaded;
                // passing false keeps the loaded texture alive.
                UnloadAtlasRes(Hero_Res_Folder + spriteName + ".unity3d", bundle);
            }
            target.mainTexture = texture;
        }));
    }


    private static IEnumerator LoadBundle(string path, Action<string, string, AssetBundle> callback)
    {
        AssetBundle bundle;
        if (loadedBundles.TryGetValue(path, out bundle))
        {
            // Callers asking for a bundle that is already loaded get only the bundle, with no
            // text.
            callback(null, null, bundle);
            yield break;
        }
        if (pendingLoads.ContainsKey(path))
        {
            // The waiting callback joins the multicast chain and receives the first caller's
            // result.
            pendingLoads[path] += callback;
            yield break;
        }
        pendingLoads.Add(path, callback);
        WWW www = new WWW("file://" + Path.Combine(Application.streamingAssetsPath, path));
        yield return www;
        // The chain is read and removed before it is invoked. A callback that asks for this path
        // again therefore starts a fresh load after an error, or finds the cached bundle after a
        // success.
        Action<string, string, AssetBundle> callbacks = pendingLoads[path];
        pendingLoads.Remove(path);
        // Nothing is cached on error, so a later request reads the file again.
        if (www.error != null)
        {
            callbacks(www.error, null, null);
            yield break;
        }
        bundle = www.assetBundle;
        loadedBundles[path] = bundle;
        callbacks(null, www.text, bundle);
    }
}
