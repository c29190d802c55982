using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game in-process the way the host does: a server stand-in on a free port, the first
// scene, frames until a condition holds.
public sealed class Game : IDisposable
{
    public GameServer Server;
    public int Port;
    public string StateFile;

    public Game(Action<string> editState = null, bool startServer = true, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        Port = FreePort();
        StateFile = Path.Combine(Path.GetTempPath(), "slg-state-" + Port + ".json");
        string state = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "state.json"));
        File.WriteAllText(StateFile, state);
        editState?.Invoke(StateFile);
        if (startServer)
        {
            StartServer();
        }
        Engine.Reset();
        Engine.Platform = platform;
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "slg-data-" + Port);
        UISystem.staticAtlasDict.Clear();
        UISystem.staticAtlasToPathDict.Clear();
        UISystem.staticFontDict.Clear();
        UISystem.staticFontToPathDict.Clear();
        UISystem.isFontLoaded = false;
        UISystem.loadedFont = 0;
        ((System.Collections.IList)typeof(UISystem).GetField("PAGE_STACK", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        // A bundle load cut off by the last game's end would stay pending for good.
        ((System.Collections.IDictionary)typeof(ArtResManager).GetField("pendingLoads", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        // A bundle the last game left loaded would be handed out without reading its file.
        ((System.Collections.IDictionary)typeof(ArtResManager).GetField("loadedBundles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        Activity.DataDirty.Clear();
        SceneManager.SceneMerged = false;
        NetworkManager.queryServerAddress = "http://127.0.0.1:" + Port;
        Scene.Build();
    }

    public void StartServer()
    {
        Server = new GameServer();
        Server.Start(Port, StateFile);
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Runs frames of dt seconds until the condition holds; fails after maxFrames.
    public void RunUntil(Func<bool> condition, int maxFrames = 600, float dt = 0.05f)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return;
            }
            Engine.Update(dt);
            Thread.Sleep(2);
        }
        Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
    }

    public void Frames(int count, float dt = 0.05f)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Update(dt);
            Thread.Sleep(2);
        }
    }

    // Login page up with the server list and the hot data, then the start handler, then the first page.
    public void Boot()
    {
        RunUntil(() => InitialUI.Instance != null && GameManager.Instance.ServerListReceived && SceneManager.SceneMerged);
        InitialUI.Instance.StartButtonOnClick();
        RunUntil(() => UISystem.Instance.mainUI.IsVisible);
    }

    public static T One<T>() where T : Component
    {
        return Engine.FindAll<T>().First(c => c.gameObject.activeInHierarchy);
    }

    public void Dispose()
    {
        NetworkManager.Instance?.Close();
        Engine.Reset();
        Server?.Stop();
    }
}
