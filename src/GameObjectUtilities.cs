using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Returns pooled objects parented under an object to their pools, so they survive when the
/// object is destroyed or repooled itself.
/// </summary>
public static class GameObjectUtilities
{
    /// <summary>Repools every pooled object below aObject, nested ones (inside pooled ones) first.</summary>
    public static void RepoolRecursively(this GameObject aObject)
    {
        foreach (Transform child in Children(aObject))
        {
            RepoolRecursively(child.gameObject);
            PoolableObject poolable = child.GetComponent<PoolableObject>();
            if (poolable != null)
                poolable.RePool();
        }
    }

    /// <summary>Repools the topmost pooled objects below aObject, searching through unpooled children.</summary>
    public static void RepoolChildrenRecursively(this GameObject aObject)
    {
        foreach (Transform child in Children(aObject))
        {
            PoolableObject poolable = child.GetComponent<PoolableObject>();
            if (poolable != null)
                poolable.RePool();
            else
                RepoolChildrenRecursively(child.gameObject);
        }
    }

    // A copy, since repooling moves children to another parent.
    private static List<Transform> Children(GameObject aObject)
    {
        List<Transform> children = new List<Transform>();
        if (aObject != null)
        {
            Transform parent = aObject.transform;
            for (int i = 0; i < parent.childCount; i++)
                children.Add(parent.GetChild(i));
        }
        return children;
    }
}
