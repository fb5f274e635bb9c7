// Stand-in for the Unity engine's Addressables package, not the package itself: the content that the
// host registers, looked up by address or label, with operations that finish at once.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal class Operation
    {
        internal AsyncOperationStatus status;
        internal object result;
        internal string loaded;
    }

    public struct AsyncOperationHandle : IWait
    {
        internal Operation operation;
        public AsyncOperationStatus Status => operation.status;
        /// <summary>
        /// Every handle is complete when it is returned, where in the Addressables package loads
        /// and downloads can take frames and report progress.
        /// </summary>
        public bool IsDone => true;
        public float PercentComplete => 1;
    }

    public struct AsyncOperationHandle<T> : IWait
    {
        internal Operation operation;
        public AsyncOperationStatus Status => operation.status;
        public T Result => operation.result is T t ? t : default;
        public bool IsDone => true;
        public float PercentComplete => 1;
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<T> handle) => new AsyncOperationHandle { operation = handle.operation };
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation { }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        internal class Entry : IResourceLocation
        {
            internal Object asset;
            internal long bytes;
            internal string[] labels;
            internal int loads;
        }

        internal static readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        static List<Entry> Matching(string key) =>
            entries.Where(e => e.Key == key || e.Value.labels.Contains(key)).Select(e => e.Value).ToList();

        static AsyncOperationHandle<T> Done<T>(bool succeeded, object result) =>
            new AsyncOperationHandle<T> { operation = new Operation { status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed, result = result } };

        /// <summary>An unknown key fails.</summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            List<Entry> found = Matching((string)key);
            return Done<long>(found.Count > 0, found.Sum(e => e.bytes));
        }

        public static AsyncOperationHandle DownloadDependenciesAsync(object key)
        {
            List<Entry> found = Matching((string)key);
            found.ForEach(e => e.bytes = 0);
            return Done<object>(found.Count > 0, null);
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            // Finds an asset by address only, so a label alone finds nothing here, unlike the
            // package, which loads the first asset under a label.
            if (!entries.TryGetValue((string)key, out Entry entry) || !(entry.asset is T))
                return Done<T>(false, null);
            entry.loads++;
            AsyncOperationHandle<T> handle = Done<T>(true, entry.asset);
            handle.operation.loaded = (string)key;
            return handle;
        }

        /// <summary>Succeeds for any key, empty when nothing has that address or label.</summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key) =>
            Done<IList<IResourceLocation>>(true, Matching((string)key).Cast<IResourceLocation>().ToList());

        public static void Release(AsyncOperationHandle handle)
        {
            if (handle.operation.loaded != null) entries[handle.operation.loaded].loads--;
            handle.operation.loaded = null;
        }
    }
}
