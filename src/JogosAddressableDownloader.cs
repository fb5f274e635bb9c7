/*
 * Turns a game tag into an Addressables label and makes sure the content under that label is in
 * the cache, using coroutines with optional progress, status, success and error callbacks.
 * DownloadGameIfExists derives the label and checks with ValidateLabel that some resource location
 * carries it. Only then does it hand over to DownloadGame, which queries the download size and
 * runs DownloadDependenciesAsync when something is missing. Nothing is loaded into memory here,
 * and every handle is released before its coroutine ends. Each error is logged and sent to
 * onError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

public static class JogosAddressableDownloader
{
    /// <summary>
    /// For example, a tag of Puzzle\Nivel1/ normalizes to Puzzle/Nivel1, keeps its first segment
    /// Puzzle, and returns jogo_puzzle. A null or empty tag gives an empty string.
    /// </summary>
    public static string GetLabelFromTag(string tagGame)
    {
        if (string.IsNullOrEmpty(tagGame))
            return string.Empty;

        string normalized = tagGame.Replace("\\", "/").Trim('/');
        string[] parts = normalized.Split('/');
        // A tag made only of slashes trims to empty, so the label comes out as jogo_.
        string firstPart = parts.Length > 0 ? parts[0] : normalized;
        return ("jogo_" + firstPart).ToLowerInvariant();
    }

    /// <summary>
    /// An empty label reports false without any query. A failed query reports both onError and
    /// false, so onCompleted alone can't tell a failure from a missing label.
    /// </summary>
    public static IEnumerator ValidateLabel(
        string gameLabel,
        Action<bool> onCompleted,
        Action<string> onError = null)
    {
        if (string.IsNullOrEmpty(gameLabel))
        {
            onCompleted?.Invoke(false);
            yield break;
        }

        var handle = Addressables.LoadResourceLocationsAsync(gameLabel);
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            // A successful query with zero locations means no asset carries this label.
            bool exists = handle.Result != null && handle.Result.Count > 0;
            onCompleted?.Invoke(exists);
        }
        else
        {
            string error = "Erro ao validar a label Addressable: " + gameLabel;
            Debug.LogError(error);
            onError?.Invoke(error);
            onCompleted?.Invoke(false);
        }

        Addressables.Release(handle);
    }

    /// <summary>
    /// A missing label counts as success, with progress 1 and onSuccess, so games without extra
    /// content can go on; a failed label query goes to onError alone.
    /// </summary>
    public static IEnumerator DownloadGameIfExists(
        string tagGame,
        Action<float> onProgress = null,
        Action<string> onStatus = null,
        Action onSuccess = null,
        Action<string> onError = null)
    {
        string gameLabel = GetLabelFromTag(tagGame);
        bool labelExists = false;
        bool labelFailed = false;

        // Yielding the IEnumerator runs ValidateLabel to completion as a nested coroutine. Its
        // onError runs before onCompleted, so labelFailed is already set when the check below
        // runs.
        yield return ValidateLabel(gameLabel, exists => labelExists = exists, error => { labelFailed = true; onError?.Invoke(error); });

        if (labelFailed)
            yield break;

        if (!labelExists)
        {
            Debug.Log("Nenhum conteúdo adicional em Assets/Jogos para a label: " + gameLabel);
            onProgress?.Invoke(1f);
            onStatus?.Invoke("Sem conteúdo adicional para baixar.");
            onSuccess?.Invoke();
            yield break;
        }

        yield return DownloadGame(gameLabel, onProgress, onStatus, onSuccess, onError);
    }

    public static IEnumerator DownloadGame(
        string gameLabel,
        Action<float> onProgress = null,
        Action<string> onStatus = null,
        Action onSuccess = null,
        Action<string> onError = null)
    {
        if (string.IsNullOrEmpty(gameLabel))
        {
            string error = "A label do jogo está vazia.";
            Debug.LogError(error);
            onError?.Invoke(error);
            yield break;
        }

        onStatus?.Invoke("Verificando conteúdo adicional...");

        var sizeHandle = Addressables.GetDownloadSizeAsync(gameLabel);
        yield return sizeHandle;

        if (sizeHandle.Status != AsyncOperationStatus.Succeeded)
        {
            string error = "Não foi possível consultar o tamanho da label: " + gameLabel;
            Debug.LogError(error);
            onError?.Invoke(error);
            Addressables.Release(sizeHandle);
            yield break;
        }

        long downloadSize = sizeHandle.Result;
        Addressables.Release(sizeHandle);

        // A size of zero or less means every bundle for the label is already cached, so success is
        // reported at once and nothing is downloaded.
        if (downloadSize <= 0)
        {
            onProgress?.Invoke(1f);
            onStatus?.Invoke("Conteúdo adicional já está no cache.");
            onSuccess?.Invoke();
            yield break;
        }

        onStatus?.Invoke("Baixando recursos do jogo: " + FormatBytes(downloadSize));

        // PercentComplete is polled once per frame while the handle runs, and 1 is sent explicitly
        // only after a success.
        var downloadHandle = Addressables.DownloadDependenciesAsync(gameLabel);

        while (!downloadHandle.IsDone)
        {
            onProgress?.Invoke(downloadHandle.PercentComplete);
            yield return null;
        }

        if (downloadHandle.Status == AsyncOperationStatus.Succeeded)
        {
            onProgress?.Invoke(1f);
            onStatus?.Invoke("Recursos adicionais baixados.");
            onSuccess?.Invoke();
        }
        else
        {
            string error = "Erro ao baixar a label: " + gameLabel;
            Debug.LogError(error);
            onError?.Invoke(error);
        }

        // The handle is released after the callbacks on both success and failure, and the
        // downloaded bundles stay in the cache.
        Addressables.Release(downloadHandle);
    }

    /// <summary>
    /// Thresholds sit at 1024, 1048576 and 1073741824 bytes, so 5242880 bytes reads 5.00 MB and 512
    /// reads 512 bytes.
    /// </summary>
    public static string FormatBytes(long bytes)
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
