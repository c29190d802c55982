// Background downloads of art bundles; this build ships every bundle in StreamingAssets and the hot
// data is fetched by AssetManager, so nothing is ever queued here.
public class DownloadManager
{
    private static DownloadManager instance = new DownloadManager();
    public static DownloadManager Instance { get { return instance; } }

    public void Update()
    {
    }
}
