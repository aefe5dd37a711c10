// The game's own extension methods on GameObject, written from their callers (go.c(), go.Find(name), go.Find<T>(name), go.Normalize(parent), go.ActiveAll()).
using UnityEngine;

public static class GameObjectExtension
{
    public static Gow c(this GameObject go)
    {
        return Gow.c(go);
    }

    public static GameObject Find(this GameObject go, string name)
    {
        return Gow.c(go).Find(name);
    }

    public static T Find<T>(this GameObject go, string name)
    {
        return Gow.c(go).Find<T>(name);
    }

    // 挂到 parent 下并还原位置、旋转、缩放
    public static void Normalize(this GameObject go, GameObject parent)
    {
        Gow.c(go).Normalize(parent);
    }

    public static void ActiveAll(this GameObject go, bool active = true)
    {
        Gow.c(go).ActiveAll(active);
    }
}
