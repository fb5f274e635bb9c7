/*
 * Downloads an AssetBundle from one of the URLs in assetURLs and keeps the named GameObject from
 * it in loadedObject. Start publishes the component as the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BAManager : MonoBehaviour
{
    public static BAManager instance;
    public List<string> assetURLs = new List<string>();
    public GameObject loadedObject;
    public void Start()
    {
        instance = this;
    }

    public void LoadFromInternet(int aIndex, string assetN)
    {
        // An index outside assetURLs throws here, before any coroutine starts.
        StartCoroutine(ActualLFI(assetURLs[aIndex], assetN));
    }

    IEnumerator ActualLFI(string url, string aN)
    {
        using (WWW web = new WWW(url))
        {
            yield return web;
            AssetBundle remoteAS = web.assetBundle;
            if (remoteAS == null)
            {
                Debug.LogError("Error fetching asset bundle!");
                yield break;
            }
            loadedObject = remoteAS.LoadAsset<GameObject>(aN);
            // Unload(false) frees the bundle but leaves loadedObject usable.
            remoteAS.Unload(false);
        }
    }
}
