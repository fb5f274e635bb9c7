/*
 * Thin static wrappers that pass the address straight to Unity's Resources.Load and LoadAll, so
 * paths resolve inside Resources folders and Addressables are never involved.
 */
using UnityEngine;

public static class AddressableResources
{
    public static T Load<T>(string address) where T : UnityEngine.Object
    {
        return Resources.Load<T>(address);
    }

    public static UnityEngine.Object Load(string address)
    {
        return Resources.Load(address);
    }

    public static UnityEngine.Object Load(string address, System.Type type)
    {
        return Resources.Load(address, type);
    }

    public static UnityEngine.Object[] LoadAll(string path, System.Type type)
    {
        return Resources.LoadAll(path, type);
    }
}
