using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads prefabs from the asset bundles in StreamingAssets and keeps each loaded bundle, keyed by
/// its path in lower case (Unity writes bundle names in lower case).
/// </summary>
public class ResourcesManager : SingletonMono<ResourcesManager>
{
    private readonly Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>();

    public void Init()
    {
        m_Bundles.Clear();
    }

    /// <summary>
    /// Loads every bundle under StreamingAssets/prefab, one a frame, reporting progress from 0 to 1,
    /// then calls done.
    /// </summary>
    public void PreLoad(Action<float> progress, Action done)
    {
        StartCoroutine(PreLoadBundles(progress, done));
    }

    IEnumerator PreLoadBundles(Action<float> progress, Action done)
    {
        string root = Application.streamingAssetsPath;
        string dir = Path.Combine(root, "prefab");
        string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : new string[0];
        for (int i = 0; i < files.Length; i++)
        {
            GetBundle(files[i].Substring(root.Length + 1).Replace('\\', '/'));
            progress?.Invoke((i + 1f) / files.Length);
            yield return null;
        }
        done?.Invoke();
    }

    public void Load(string path, string name, Action<object> callback, AssetType type)
    {
        Load(path, name, callback, type, false, false, false);
    }

    /// <summary>
    /// Hands the asset to callback: at once, or after a frame when isAsync. isUnload unloads the
    /// bundle once the asset is taken (the asset stays); isInstantiate hands a new copy instead of
    /// the asset.
    /// </summary>
    public void Load(string path, string name, Action<object> callback, AssetType type, bool isAsync, bool isUnload, bool isInstantiate)
    {
        if (isAsync)
        {
            StartCoroutine(LoadAsync(path, name, callback, isUnload, isInstantiate));
            return;
        }
        AssetBundle bundle = GetBundle(path);
        if (bundle != null)
        {
            Finish(bundle, path, name, bundle.LoadAsset<GameObject>(name), callback, isUnload, isInstantiate);
        }
    }

    IEnumerator LoadAsync(string path, string name, Action<object> callback, bool isUnload, bool isInstantiate)
    {
        AssetBundle bundle = GetBundle(path);
        if (bundle == null)
        {
            yield break;
        }
        AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(name);
        yield return request;
        Finish(bundle, path, name, request.asset as GameObject, callback, isUnload, isInstantiate);
    }

    AssetBundle GetBundle(string path)
    {
        string key = path.ToLower();
        AssetBundle bundle;
        if (!m_Bundles.TryGetValue(key, out bundle) || bundle == null)
        {
            bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, key));
            if (bundle != null)
            {
                m_Bundles[key] = bundle;
            }
        }
        return bundle;
    }

    void Finish(AssetBundle bundle, string path, string name, GameObject asset, Action<object> callback, bool isUnload, bool isInstantiate)
    {
        if (asset == null)
        {
            Debug.LogErrorFormat("{0} has no asset {1}", path, name);
            return;
        }
        if (isUnload)
        {
            m_Bundles.Remove(path.ToLower());
            bundle.Unload(false);
        }
        callback?.Invoke(isInstantiate ? Instantiate(asset) : asset);
    }
}
