using UnityEngine;

public static class Helper
{
    /// <summary>
    /// The component T on the first descendant with that name, or null. Inactive descendants are
    /// searched too.
    /// </summary>
    public static T FindInChildren<T>(GameObject go, string name) where T : Component
    {
        Transform child = FindInChildren(go.transform, name);
        return (child != null) ? child.GetComponent<T>() : null;
    }

    public static T FindInChildren<T>(Component component, string name) where T : Component
    {
        return FindInChildren<T>(component.gameObject, name);
    }

    public static GameObject FindInChildren(GameObject go, string name)
    {
        Transform child = FindInChildren(go.transform, name);
        return (child != null) ? child.gameObject : null;
    }

    /// <summary>
    /// Depth first: each child is tested, then its own descendants, before the next child.
    /// </summary>
    public static Transform FindInChildren(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            child = FindInChildren(child, name);
            if (child != null)
            {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// The source is switched off while it is copied, so the copy starts inactive and none of its
    /// Awake functions run until it is enabled.
    /// </summary>
    public static GameObject InstantiateDisabled(GameObject source, Transform parent)
    {
        bool active = source.activeSelf;
        source.SetActive(false);
        GameObject go = (GameObject)Object.Instantiate(source);
        source.SetActive(active);
        go.transform.parent = parent;
        return go;
    }

    public static void SetParentLocal(GameObject go, Transform parent)
    {
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
    }

    public static void SetLayer(GameObject go, int layer, bool recursive)
    {
        go.layer = layer;
        if (recursive)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                SetLayer(go.transform.GetChild(i).gameObject, layer, true);
            }
        }
    }

    /// <summary>
    /// Mixes one 4-byte block into a MurmurHash3 (x86, 32-bit) hash.
    /// </summary>
    public static void MM3AddHash(uint k, ref uint hash)
    {
        k *= 0xcc9e2d51;
        k = (k << 15) | (k >> 17);
        k *= 0x1b873593;
        hash ^= k;
        hash = (hash << 13) | (hash >> 19);
        hash = hash * 5 + 0xe6546b64;
    }

    /// <summary>
    /// The MurmurHash3 final mix, given the number of bytes that were hashed.
    /// </summary>
    public static uint MM3Finalization(uint hash, int length)
    {
        hash ^= (uint)length;
        hash ^= hash >> 16;
        hash *= 0x85ebca6b;
        hash ^= hash >> 13;
        hash *= 0xc2b2ae35;
        hash ^= hash >> 16;
        return hash;
    }

    /// <summary>
    /// Moves every edge inwards, by x on the left and right and by y on the top and bottom. A
    /// negative amount grows the rect.
    /// </summary>
    public static Rect ShrinkRect(Rect rect, float x, float y)
    {
        return new Rect(rect.x + x, rect.y + y, rect.width - x * 2.0f, rect.height - y * 2.0f);
    }
}
