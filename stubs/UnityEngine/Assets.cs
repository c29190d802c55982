// Stands in for Unity's assets: Resources, AssetBundle (a JSON file {"AssetName": value}), blank textures, shaders, materials, clips.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Resources and AssetBundle hand out placeholder assets, cached per path or name and type:
    /// component types ride on carrier objects made in asset mode, textures are blank, and other
    /// bundle assets are deserialized from the bundle's JSON.
    /// </summary>
    public class ScriptableObject : Object
    {
    }

    public class Texture : Object
    {
        /// <summary>
        /// Both stay 0 here, while a Unity texture reports its pixel size.
        /// </summary>
        public int width { get; }
        public int height { get; }
    }

    // Blank: no pixels, nothing to encode.
    public class Texture2D : Texture
    {
        public byte[] EncodeToPNG()
        {
            // Empty, where Unity returns the PNG-encoded pixels.
            return new byte[0];
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Texture mainTexture { get; set; }
        public Shader shader { get; set; }
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        // The registered prefab (Engine.RegisterPrefab) for path, or null.
        public static Object Load(string path)
        {
            if (Engine.loaded.TryGetValue(path, out Object prefab))
            {
                return prefab;
            }
            if (!Engine.prefabs.TryGetValue(path, out Type[] types))
            {
                return null;
            }
            return Engine.loaded[path] = Engine.MakeAsset(LastPart(path), types);
        }

        // Art: a component type gets a carrier object, anything else a blank placeholder named after the path.
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            // Any path gets a placeholder, so this never returns null, unlike Unity, which returns
            // null for a missing asset.
            if (!Engine.loaded.TryGetValue(key, out Object asset))
            {
                if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    asset = Engine.MakeAsset(LastPart(path), new[] { typeof(T) }).GetComponent(typeof(T));
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                    asset.name = LastPart(path);
                }
                Engine.loaded[key] = asset;
            }
            return (T)asset;
        }

        public static void UnloadUnusedAssets()
        {
        }

        static string LastPart(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }

    public class AssetBundle : Object
    {
        Dictionary<string, JsonElement> assets;
        readonly Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            try
            {
                return new AssetBundle { assets = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(binary) };
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public Object Load(string name, Type type)
        {
            string key = name + "|" + type.FullName;
            if (loadedAssets.TryGetValue(key, out Object asset))
            {
                return asset;
            }
            if (!assets.TryGetValue(name, out JsonElement value))
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                asset = Engine.MakeAsset(name, new[] { FindType(value.GetString()) });
            }
            else if (typeof(Texture).IsAssignableFrom(type))
            {
                asset = new Texture2D { name = name };
            }
            else
            {
                asset = (Object)JsonSerializer.Deserialize(value.GetRawText(), type, options);
                asset.name = name;
            }
            return loadedAssets[key] = asset;
        }

        // Destroys the bundle; with true also every asset loaded from it.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loadedAssets.Values)
                {
                    Destroy(asset);
                }
            }
            destroyed = true;
        }

        static Type FindType(string typeName)
        {
            if (!types.TryGetValue(typeName, out Type found))
            {
                found = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                    ?? throw new TypeLoadException("no component type " + typeName);
                types[typeName] = found;
            }
            return found;
        }
    }
}
