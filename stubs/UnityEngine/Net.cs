// Stands in for UnityEngine.WWW: HTTP GET/POST through one shared HttpClient, or file:// read from disk, in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        volatile string failure;
        volatile byte[] data;
        AssetBundle bundle;

        public WWW(string url) : this(url, null, null)
        {
        }

        // The server stand-in reads no headers, so none are sent.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(async () =>
            {
                try
                {
                    Uri uri = new Uri(url);
                    if (uri.IsFile)
                    {
                        data = File.ReadAllBytes(uri.LocalPath);
                    }
                    else if (!uri.IsLoopback)
                    {
                        // The stand-in only talks to this machine.
                        failure = "host not reachable: " + uri.Host;
                    }
                    else
                    {
                        HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                        if (postData != null)
                        {
                            request.Content = new ByteArrayContent(postData);
                        }
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            data = await response.Content.ReadAsByteArrayAsync();
                            if (!response.IsSuccessStatusCode)
                            {
                                failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return failure; }
        }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get { return bundle ?? (bundle = AssetBundle.CreateFromMemoryImmediate(bytes)); }
        }

        public Texture2D texture
        {
            // Always a new blank texture, unlike Unity, which decodes the downloaded image.
            get { return new Texture2D(); }
        }
    }
}
