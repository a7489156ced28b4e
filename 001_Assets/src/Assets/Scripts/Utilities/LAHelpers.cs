using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The studio's small helpers: delayed calls, flag tests, logging and parented instantiation.
/// </summary>
public static class LAHelpers
{
    private static MonoBehaviour runner;

    /// <summary>
    /// Calls action after delay seconds, on a coroutine of on (or, when none is given, of one
    /// global runner object created for it).
    /// </summary>
    public static void ExecuteIn(float delay, Action action, MonoBehaviour on = null)
    {
        if (on == null)
        {
            on = Runner;
        }

        on.StartCoroutine(ExecuteInChain(delay, action));
    }

    /// <summary>
    /// Calls action after delay seconds, on a coroutine of on.
    /// </summary>
    public static void ExecuteIn(this MonoBehaviour on, float delay, Action action)
    {
        ExecuteIn(delay, action, on);
    }

    private static IEnumerator ExecuteInChain(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);

        if (action != null)
        {
            action();
        }
    }

    public static MonoBehaviour Runner
    {
        get
        {
            if (!runner)
            {
                runner = new GameObject("LAHelpers").AddComponent<LAHelpersRunner>();
            }

            return runner;
        }
    }

    private class LAHelpersRunner : MonoBehaviour
    {
    }

    /// <summary>
    /// Whether every bit of flag is set in flags.
    /// </summary>
    public static bool Contains<T>(this T flags, T flag) where T : struct
    {
        long f = Convert.ToInt64(flag);
        return (Convert.ToInt64(flags) & f) == f;
    }

    /// <summary>
    /// Sets the bits of flag in flags.
    /// </summary>
    public static void AddFlagToEnum<T>(ref T flags, T flag) where T : struct
    {
        flags = (T)Enum.ToObject(typeof(T), Convert.ToInt64(flags) | Convert.ToInt64(flag));
    }

    /// <summary>
    /// Logs message with the caller's name.
    /// </summary>
    public static void Print(this MonoBehaviour caller, object message)
    {
        Debug.Log((caller ? caller.name : "null") + ": " + message, caller);
    }

    public static T FindObjectOfType<T>() where T : Object
    {
        return Object.FindObjectOfType(typeof(T)) as T;
    }

    /// <summary>
    /// Clones prefab under parent at localPosition, keeping the prefab's local rotation and scale.
    /// </summary>
    public static T Instantiate<T>(MonoBehaviour caller, T prefab, GameObject parent, Vector3 localPosition) where T : Object
    {
        T clone = Object.Instantiate<T>(prefab);
        Transform prefabTransform = TransformOf(prefab);
        Transform t = TransformOf(clone);

        t.parent = parent.transform;
        t.localPosition = localPosition;
        t.localRotation = prefabTransform.localRotation;
        t.localScale = prefabTransform.localScale;

        return clone;
    }

    /// <summary>
    /// Clones prefab under parent at localPosition with localScale.
    /// </summary>
    public static T Instantiate<T>(MonoBehaviour caller, T prefab, GameObject parent, Vector3 localPosition, Vector3 localScale) where T : Object
    {
        T clone = Instantiate<T>(caller, prefab, parent, localPosition);
        TransformOf(clone).localScale = localScale;

        return clone;
    }

    private static Transform TransformOf(Object o)
    {
        GameObject go = o as GameObject;
        return go != null ? go.transform : ((Component)o).transform;
    }
}
