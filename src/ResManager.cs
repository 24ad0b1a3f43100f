using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads textures from the StreamingAssets folder and hands them over on a later frame, as an
/// asynchronous load would. A missing file gives a blank placeholder texture.
/// </summary>
public class ResManager : Singleton<ResManager>
{
    /// <summary>
    /// Delivers the queued loads from a hidden object that survives scene loads.
    /// </summary>
    private class Runner : MonoBehaviour
    {
        void Update()
        {
            ResManager.Instance.deliver();
        }

        void OnDestroy()
        {
            // Loads still queued belong to the world that is going away.
            ResManager.Instance._queue.Clear();
        }
    }

    private class Request
    {
        public string path;
        public Action<Texture2D> onLoaded;
        public bool useCache;
        public bool mipChain;
        public Action<string> onFailed;
        public bool apply;
        public int frame;
    }

    private readonly List<Request> _queue = new List<Request>();
    private readonly Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>();
    private Runner _runner;

    /// <summary>
    /// Loads the image at path (relative to StreamingAssets, with its extension) and calls
    /// onLoaded with it on a later frame. useCache keeps and reuses the texture by path; mipChain
    /// is passed to the new texture; onFailed is told the path of a missing file (onLoaded still
    /// gets a placeholder); apply calls Apply on the loaded texture.
    /// </summary>
    public void LoadTexture2DFromStreamingAsset(string path, Action<Texture2D> onLoaded, bool useCache = false, bool mipChain = false, Action<string> onFailed = null, bool apply = true)
    {
        if (_runner == null)
        {
            GameObject go = new GameObject("ResManager");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<Runner>();
        }
        Request request = new Request();
        request.path = path;
        request.onLoaded = onLoaded;
        request.useCache = useCache;
        request.mipChain = mipChain;
        request.onFailed = onFailed;
        request.apply = apply;
        request.frame = Time.frameCount;
        _queue.Add(request);
    }

    // Hands over the requests made before this frame, so a load always arrives on a later frame
    // than the one that asked for it.
    private void deliver()
    {
        int now = Time.frameCount;
        List<Request> ready = _queue.FindAll(r => r.frame != now);
        _queue.RemoveAll(r => r.frame != now);
        foreach (Request r in ready)
        {
            Texture2D texture = load(r);
            if (r.onLoaded != null)
            {
                r.onLoaded(texture);
            }
        }
    }

    private Texture2D load(Request r)
    {
        Texture2D texture;
        if (r.useCache && _cache.TryGetValue(r.path, out texture) && texture != null)
        {
            return texture;
        }
        string file = Path.Combine(Application.streamingAssetsPath, r.path);
        texture = new Texture2D(4, 4, TextureFormat.ARGB32, r.mipChain);
        texture.name = r.path;
        if (File.Exists(file))
        {
            texture.LoadImage(File.ReadAllBytes(file));
        }
        else if (r.onFailed != null)
        {
            r.onFailed(r.path);
        }
        if (r.apply)
        {
            texture.Apply();
        }
        if (r.useCache)
        {
            _cache[r.path] = texture;
        }
        return texture;
    }
}
