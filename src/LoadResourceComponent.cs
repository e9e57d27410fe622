/*
 * Loads the asset that ResourceAuto describes. LoadAsync fetches it from its asset bundle into
 * LoadedResource, and Load returns a typed direct reference.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI.Windows;

public class LoadResourceComponent : MonoBehaviour
{
    public ResourceAuto ResourceAuto;
    public Object LoadedResource;

    public IEnumerator LoadAsync()
    {
        Object data = null;
        // The callback only captures the result into the local variable.
        yield return WindowSystemResources.LoadBundleResourceAsync<Object>(ResourceAuto.assetBundleName, ResourceAuto.resourcesPath, x =>
        {
            data = x;
        });
        // The field is assigned only after the load coroutine has finished, so LoadedResource
        // stays unchanged until then.
        LoadedResource = data;
        Debug.LogFormat("Loaded asset = {0}", data ? data.name : null);
    }

    public TData Load<TData>() where TData : Object
    {
        return ResourceAuto.GetDirectRef<TData>();
    }
}
