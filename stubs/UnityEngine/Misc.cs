// Stands in for Unity's small value types and static services: vectors, Color, Debug, Time, Input, Application, PlayerPrefs, AndroidJavaClass.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Plain value types and static services backed by Engine's state, the console and files under
    /// persistentDataPath.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector4
    {
        public float x, y, z, w;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum KeyCode
    {
        Escape = 27
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine("[log] " + message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("[warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[error] " + message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return Engine.Platform; }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.PersistentDataPath);
                return Engine.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static void LoadLevelAdditive(string name)
        {
            if (Engine.levels.TryGetValue(name, out Action build))
            {
                build();
            }
            else
            {
                Debug.LogWarning("no level named " + name);
            }
        }

        public static void Quit()
        {
            // Only sets Engine.QuitRequested for the host to read, where Unity closes the running
            // player.
            Engine.QuitRequested = true;
        }
    }

    // Kept as JSON in persistentDataPath; every Set writes the file.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> prefs;

        static string FilePath
        {
            get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, int> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.PersistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs));
        }
    }

    public class AndroidJavaClass
    {
        string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            // Prints the call to the console instead of calling the Java method.
            Console.WriteLine("[android] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }
}
