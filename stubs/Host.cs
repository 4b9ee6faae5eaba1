// Part of the stand-in for the Unity engine: the host's own controls, which Unity has no API for.
// It runs the frames (Start, Update, Invoke and coroutines) at a fixed frame length, sends the
// lifecycle messages by reflection, and clears the scene between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    public const float Frame = 0.02f;
    internal static double now;
    internal static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
    private static readonly List<(MonoBehaviour owner, IEnumerator routine, double at)> routines = new List<(MonoBehaviour, IEnumerator, double)>();
    private static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

    /// <summary>Runs the frames for the given time.</summary>
    public static void Run(float seconds)
    {
        for (int n = (int)Math.Round(seconds / Frame); n > 0; n--) Tick();
    }

    /// <summary>Destroys every root and drops what was pending.</summary>
    public static void Clear()
    {
        foreach (GameObject root in roots.ToArray()) UnityEngine.Object.Destroy(root);
        invokes.Clear();
        routines.Clear();
    }

    private static void Tick()
    {
        now += Frame;
        Time.deltaTime = Frame;
        MonoBehaviour[] live = behaviours.Where(Live).ToArray();
        foreach (MonoBehaviour b in live.Where(b => !b.started))
        {
            b.started = true;
            Call(b, Method(b.GetType(), "Start"));
        }
        foreach (MonoBehaviour b in live.Where(Live)) Call(b, Method(b.GetType(), "Update"));
        foreach (var i in invokes.Where(i => i.at <= now + 1e-6).ToArray())
        {
            if (invokes.Remove(i) && i.owner) Call(i.owner, Method(i.owner.GetType(), i.method));
        }
        foreach (var r in routines.Where(r => r.at <= now + 1e-6).ToArray())
        {
            routines.Remove(r);
            Resume(r.owner, r.routine);
        }
    }

    private static bool Live(MonoBehaviour b) => b.enabled && b.gameObject.activeInHierarchy;

    /// <summary>Runs a coroutine to its next yield; it stops with its object, as in Unity.</summary>
    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner || !owner.gameObject.activeInHierarchy || !routine.MoveNext()) return;
        routines.Add((owner, routine, routine.Current is WaitForSeconds wait ? now + wait.seconds : now + Frame / 2));
    }

    internal static void Wake(MonoBehaviour b)
    {
        if (!b.awoken)
        {
            b.awoken = true;
            Call(b, Method(b.GetType(), "Awake"));
        }
        if (b.enabled) Call(b, Method(b.GetType(), "OnEnable"));
    }

    internal static void Propagate(GameObject go, bool active)
    {
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            if (active) Wake(b);
            else if (b.awoken && b.enabled) Call(b, Method(b.GetType(), "OnDisable"));
        }
        foreach (Transform child in go.transform)
        {
            if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
        }
    }

    internal static void MarkDestroyed(GameObject go)
    {
        go.destroyed = true;
        foreach (Component c in go.components)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b) behaviours.Remove(b);
        }
        foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
    }

    /// <summary>The method of that name on the runtime type first, then on its base types.</summary>
    internal static MethodInfo Method(Type type, string name, Type parameter = null)
    {
        if (methods.TryGetValue((type, name, parameter), out MethodInfo found)) return found;
        Type[] parameters = parameter is null ? Type.EmptyTypes : new[] { parameter };
        for (Type t = type; t != null && found is null; t = t.BaseType)
        {
            found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
        }
        return methods[(type, name, parameter)] = found;
    }

    /// <summary>A script's exception is logged and the frame goes on, as in Unity.</summary>
    internal static void Call(object target, MethodInfo method, params object[] args)
    {
        try
        {
            method?.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(e.InnerException);
        }
    }
}
