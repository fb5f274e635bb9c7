/*
 * Loads Addressable assets by address inside coroutines: it first asks for the download size,
 * downloads dependencies when that size is above zero, then loads the asset while reporting
 * progress, status and errors through optional callbacks. Handles from successful loads stay in a
 * static dictionary keyed by address, so the asset remains loaded until Release or ReleaseAll
 * frees it. Loading an address again releases the earlier handle before storing the new one.
 * Exists runs the same size query only to learn whether the address resolves. Each failure is
 * logged as an error and passed to onError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class AddressableGameDownloader
{
    /// <summary>
    /// Keys compare ordinally and ignore case, so "Hero" and "hero" share one entry and one held
    /// handle.
    /// </summary>
    private static readonly Dictionary<string, AsyncOperationHandle> LoadedHandles = new Dictionary<string, AsyncOperationHandle>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Must be run with StartCoroutine or yielded from another coroutine. onSuccess is never called
    /// on failure, although onStatus and onProgress may already have fired.
    /// </summary>
    public static IEnumerator LoadAsset<T>(
        string address,
        Action<T> onSuccess,
        Action<float> onProgress = null,
        Action<string> onStatus = null,
        Action<string> onError = null) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(address))
        {
            Fail("O endereço Addressable está vazio.", onError);
            yield break;
        }

        onStatus?.Invoke("Verificando conteúdo...");

        var sizeHandle = Addressables.GetDownloadSizeAsync(address);
        yield return sizeHandle;

        if (sizeHandle.Status != AsyncOperationStatus.Succeeded)
        {
            Addressables.Release(sizeHandle);
            Fail("Não foi possível localizar o Addressable: " + address, onError);
            yield break;
        }

        long downloadSize = sizeHandle.Result;
        // The size handle is released right after Result is copied into a plain long.
        Addressables.Release(sizeHandle);

        // A size of zero means the bundles are already cached or local, so the download step is
        // skipped.
        if (downloadSize > 0)
        {
            onStatus?.Invoke("Baixando " + FormatBytes(downloadSize));

            var downloadHandle = Addressables.DownloadDependenciesAsync(address);
            while (!downloadHandle.IsDone)
            {
                onProgress?.Invoke(downloadHandle.PercentComplete);
                yield return null;
            }

            if (downloadHandle.Status != AsyncOperationStatus.Succeeded)
            {
                Addressables.Release(downloadHandle);
                Fail("Falha ao baixar: " + address, onError);
                yield break;
            }

            Addressables.Release(downloadHandle);
        }

        onStatus?.Invoke("Carregando conteúdo...");

        var loadHandle = Addressables.LoadAssetAsync<T>(address);

        while (!loadHandle.IsDone)
        {
            onProgress?.Invoke(loadHandle.PercentComplete);
            yield return null;
        }

        // A handle that succeeded but has a null Result also counts as a failure, and its handle
        // is freed here.
        if (loadHandle.Status != AsyncOperationStatus.Succeeded || loadHandle.Result == null)
        {
            Addressables.Release(loadHandle);
            Fail("Falha ao carregar: " + address, onError);
            yield break;
        }

        // Without this release, the earlier handle would be overwritten and could no longer be
        // freed through this class.
        if (LoadedHandles.TryGetValue(address, out AsyncOperationHandle previous))
        {
            Addressables.Release(previous);
        }

        LoadedHandles[address] = loadHandle;

        onProgress?.Invoke(1f);
        onStatus?.Invoke("Conteúdo carregado.");
        onSuccess?.Invoke(loadHandle.Result);
    }

    public static IEnumerator Exists(string address, Action<bool> completed)
    {
        // If the catalog can't resolve the address, the size query fails, and that shows up as
        // false rather than as an error.
        var handle = Addressables.GetDownloadSizeAsync(address);
        yield return handle;

        bool exists = handle.Status == AsyncOperationStatus.Succeeded;
        Addressables.Release(handle);
        completed?.Invoke(exists);
    }

    /// <summary>
    /// Unknown addresses are ignored, and lookup uses the same case-insensitive keys.
    /// </summary>
    public static void Release(string address)
    {
        if (!LoadedHandles.TryGetValue(address, out AsyncOperationHandle handle))
            return;

        Addressables.Release(handle);
        LoadedHandles.Remove(address);
    }

    public static void ReleaseAll()
    {
        foreach (var handle in LoadedHandles.Values)
            Addressables.Release(handle);

        LoadedHandles.Clear();
    }

    private static void Fail(string message, Action<string> onError)
    {
        UnityEngine.Debug.LogError(message);
        onError?.Invoke(message);
    }

    /// <summary>
    /// Uses 1024-based units, so 1536 bytes becomes 1.50 KB and 1073741824 becomes 1.00 GB, with
    /// the decimal mark taken from the current culture. Values under 1024 print as a whole number
    /// followed by bytes.
    /// </summary>
    private static string FormatBytes(long bytes)
    {
        if (bytes >= 1073741824)
            return (bytes / 1073741824f).ToString("0.00") + " GB";

        if (bytes >= 1048576)
            return (bytes / 1048576f).ToString("0.00") + " MB";

        if (bytes >= 1024)
            return (bytes / 1024f).ToString("0.00") + " KB";

        return bytes + " bytes";
    }
}
