// The game's own Gow, written from its callers: a finder over a GameObject's children by name.
using UnityEngine;

/// <summary>
/// 按名字查找子节点（深度优先，包括隐藏的节点），找不到时看自己是不是
/// </summary>
public class Gow
{
    /// <summary>
    /// The wrapped object; every factory below builds a new wrapper, nothing is cached.
    /// </summary>
    GameObject mGo;

    public Gow(GameObject go)
    {
        mGo = go;
    }

    /// <summary>
    /// c, Get, GetInstance and GetBaseGo all do the same thing.
    /// </summary>
    public static Gow c(GameObject go)
    {
        return new Gow(go);
    }

    public static Gow Get(GameObject go)
    {
        return new Gow(go);
    }

    public static Gow GetInstance(GameObject go)
    {
        return new Gow(go);
    }

    public static Gow GetBaseGo(GameObject go)
    {
        return new Gow(go);
    }

    public GameObject Find(string name)
    {
        Transform tr = Find(mGo.transform, name);
        // The object itself matches only when no descendant carries the name, so a child named
        // alike wins.
        if (tr == null && mGo.name == name)
            tr = mGo.transform;
        return tr == null ? null : tr.gameObject;
    }

    public T Find<T>(string name)
    {
        GameObject go = Find(name);
        // Returns default when no object matches; otherwise GetComponent decides the result.
        return go == null ? default(T) : go.GetComponent<T>();
    }

    static Transform Find(Transform parent, string name)
    {
        // Depth-first: a child's whole subtree is searched before its next sibling, so with A
        // holding B (which holds C) and then C, the C under B is found.
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
                return child;
            Transform tr = Find(child, name);
            if (tr != null)
                return tr;
        }
        return null;
    }

    // 预制体模板：隐藏起来，之后用 Tools.createGameObjectTr 复制
    public void PostPrefab(GameObject prefab)
    {
        // Deactivating the template keeps it out of the scene while copies are made from it.
        prefab.SetActive(false);
    }

    // 挂到 parent 下并还原位置、旋转、缩放
    public void Normalize(GameObject parent)
    {
        Transform tr = mGo.transform;
        // Parenting with false keeps local values, which are then reset to identity.
        tr.SetParent(parent.transform, false);
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;
    }

    // 自己和所有子节点一起显示或隐藏
    public void ActiveAll(bool active)
    {
        // The list includes the object itself and inactive descendants.
        foreach (Transform tr in mGo.GetComponentsInChildren<Transform>(true))
            tr.gameObject.SetActive(active);
    }
}
