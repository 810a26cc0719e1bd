/*
 * Instantiates prefabs from Resources or from an AssetBundle, optionally returning a component of
 * the new object, and searches child objects by name recursively. The component variants build on
 * the plain ones and destroy the new instance when the component is missing, so callers get either
 * a live component or null.
 */
using UnityEngine;

/// <summary>
/// ユーティリティクラス
/// </summary>
public static class Utility
{
    /// <summary>
    /// リソースからオブジェクトを生成
    /// </summary>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    public static GameObject InstantiateResources(string resourceName)
    {
        // Loads the asset as a GameObject by its path under a Resources folder; a missing asset
        // gives null.
        var loadobj = Resources.Load(resourceName, typeof(GameObject));
        if (loadobj != null)
        {
            GameObject obj = GameObject.Instantiate(loadobj) as GameObject;
            if (obj != null)
            {
                return obj;
            }
            else
            {
                // If instantiation gives no GameObject, the loaded asset is unloaded before null
                // is returned.
                Resources.UnloadAsset(loadobj);
            }
        }
        return null;
    }

    /// <summary>
    /// リソースから指定コンポーネントでオブジェクトを生成
    /// </summary>
    /// <typeparam name="TYPE"></typeparam>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    public static TYPE InstantiateResourcesComponent<TYPE>(string resourceName, bool searchChildren = false) where TYPE : UnityEngine.Component
    {
        GameObject obj = InstantiateResources(resourceName);
        if (obj != null)
        {
            TYPE comp;
            // With searchChildren, the search covers the object itself and its active descendants;
            // otherwise only the root object is checked.
            if (searchChildren)
            {
                comp = obj.GetComponentInChildren<TYPE>();
            }
            else
            {
                comp = obj.GetComponent<TYPE>();
            }

            if (comp == null)
            {
                // Destroy takes effect at the end of the frame; the null returned tells the caller
                // that nothing was kept.
                GameObject.Destroy(obj);
            }

            return comp;
        }
        return null;
    }

    /// <summary>
    /// アセットバンドルからオブジェクトを生成
    /// </summary>
    /// <param name="assetBundle"></param>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    public static GameObject InstantiateAssetBundle(AssetBundle assetBundle, string resourceName)
    {
        // Unlike InstantiateResources, nothing is unloaded when instantiation fails; the bundle
        // stays with the caller.
        var loadobj = assetBundle.Load(resourceName, typeof(GameObject));
        if (loadobj != null)
        {
            GameObject obj = GameObject.Instantiate(loadobj) as GameObject;
            if (obj != null)
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// アセットバンドルから指定コンポーネントでオブジェクトを生成
    /// </summary>
    /// <typeparam name="TYPE"></typeparam>
    /// <param name="resourceName"></param>
    /// <returns></returns>
    public static TYPE InstantiateAssetBundleComponent<TYPE>(AssetBundle assetBundle, string resourceName, bool searchChildren = false) where TYPE : UnityEngine.Component
    {
        GameObject obj = InstantiateAssetBundle(assetBundle, resourceName);
        if (obj != null)
        {
            TYPE comp;
            if (searchChildren)
            {
                comp = obj.GetComponentInChildren<TYPE>();
            }
            else
            {
                comp = obj.GetComponent<TYPE>();
            }

            if (comp == null)
            {
                GameObject.Destroy(obj);
            }

            return comp;
        }
        return null;
    }
    
    /// <summary>
    /// 再帰的に子オブジェクト探索
    /// ※ めちゃくちゃ重いので100個くらいまでで
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static GameObject findChildObject(GameObject parent, string name)
    {
        // A null parent ends the recursion with null.
        if( parent == null)
        {
            return null;
        }
        
        // Direct children are checked by name first, so a direct child wins over any deeper match.
        // Only then does the search go depth-first into each child in order and return the first
        // hit.
        Transform child = parent.transform.FindChild(name);
        if (child != null)
        {
            return child.gameObject;
        }

        foreach (Transform childTrans in parent.transform)
        {
            GameObject childObject = findChildObject(childTrans.gameObject, name);
            if (childObject != null)
            {
                return childObject;
            }
        }

        return null;
    }
}
