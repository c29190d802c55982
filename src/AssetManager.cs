/*
 * Loads the game's data tables from a bundle, preferring a downloaded copy. ProcessHotData starts
 * the download from the data server, whose address format takes channel, platform and file name.
 * Update, which must be called every frame, waits for it and saves a good download over any
 * earlier copy. In either case it then loads the bundle, hands the GameDatas asset to DataManager
 * and raises Event_ProcessHotDataFinish.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using SLGSanGuo.DataClass;

public static class AssetManager
{
    private const string HotDataFile = "GameDatas.unity3d";

    public static event Action Event_ProcessHotDataFinish;

    // The hot-data download in flight; polled by Update since this class runs no coroutine of its own.
    private static WWW hotDataWWW;

    public static void Init()
    {
        // Creates the folder the download is saved to; CreateDirectory does nothing when the
        // folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    public static void Update()
    {
        if (hotDataWWW == null || !hotDataWWW.isDone)
            return;
        if (hotDataWWW.error == null)
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, HotDataFile), hotDataWWW.bytes);
        else
            Debug.LogWarning("hot data download failed, using the packed data: " + hotDataWWW.error);
        // Cleared before loading, so the next Update does not start the load again.
        hotDataWWW = null;
        CoroutineTool.DoCoroutine(LoadPackedData(HotDataFile, "GameDatas", OnGameDatasLoaded));
    }

    public static void ProcessHotData()
    {
        hotDataWWW = new WWW(string.Format(NetworkManager.Instance.dataServerAddress,
            NetworkManager.GetChannelName(), Application.platform, HotDataFile));
    }

    private static void OnGameDatasLoaded(string error, UnityEngine.Object obj)
    {
        if (error != null)
        {
            Debug.LogError(error);
            return;
        }
        DataManager.SetGameDatas(obj as GameDatas);
        if (Event_ProcessHotDataFinish != null)
            Event_ProcessHotDataFinish();
    }

    // Loads a packed data asset; a downloaded copy in persistentDataPath wins over the shipped one.
    public static IEnumerator LoadPackedData(string file, string assetName, Action<string, UnityEngine.Object> callback)
    {
        string path = Path.Combine(Application.persistentDataPath, file);
        if (!File.Exists(path))
            path = Path.Combine(Application.streamingAssetsPath, file);
        WWW www = new WWW("file://" + path);
        yield return www;
        if (www.error != null)
        {
            callback(www.error, null);
            yield break;
        }
        AssetBundle bundle = www.assetBundle;
        // The asset's type is looked up by name in the SLGSanGuo.DataClass namespace, so assetName
        // must also be the class name, as GameDatas is.
        UnityEngine.Object obj = bundle.Load(assetName, Type.GetType("SLGSanGuo.DataClass." + assetName));
        bundle.Unload(false);
        callback(null, obj);
    }
}
