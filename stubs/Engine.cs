// Not a Unity type: the Unity player's part of the engine stand-in, for the host that builds the
// scene and plays it (the start in example/, and the tests). It keeps the scene's root objects,
// calls the MonoBehaviour life cycle by name, runs frames on simulated time with no real waiting,
// and passes key presses on to Input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;

public static class Engine
{
    internal static readonly List<GameObject> roots = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static int frameCount;
    private static bool _playing;
    private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

    /// <summary>
    /// True while a coroutine or a tween is running.
    /// </summary>
    public static bool Busy => coroutines.Count > 0 || DOTween.running.Count > 0;

    /// <summary>
    /// Empties the scene and sets simulated time back to zero, for a new scene.
    /// </summary>
    public static void Reset()
    {
        roots.Clear();
        coroutines.Clear();
        DOTween.running.Clear();
        Input.keysDown.Clear();
        Time.time = 0f;
        frameCount = 0;
        _playing = false;
    }

    /// <summary>
    /// Keeps a root object out of the scene as a prefab: no life cycle, not found by
    /// FindObjectOfType, only cloned by Instantiate.
    /// </summary>
    public static void MakePrefab(GameObject gameObject)
    {
        roots.Remove(gameObject);
    }

    /// <summary>
    /// Starts playing the scene: Awake on every active object, after the fields are set.
    /// </summary>
    public static void Play()
    {
        _playing = true;
        foreach (var root in roots.ToList())
        {
            Awaken(root);
        }
    }

    /// <summary>
    /// The key reads as pressed in the next frame only.
    /// </summary>
    public static void PressKey(KeyCode key)
    {
        Input.keysDown.Add(key);
    }

    /// <summary>
    /// One frame: time moves on by Time.deltaTime, tweens step, Start then Update run on the
    /// active and enabled behaviours, and the coroutines whose wait is over resume.
    /// </summary>
    public static void Frame()
    {
        frameCount++;
        Time.time += Time.deltaTime;
        DOTween.Update(Time.deltaTime);

        var behaviours = ActiveObjects().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        foreach (var behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            Call(behaviour, "Start");
        }
        foreach (var behaviour in behaviours)
        {
            Call(behaviour, "Update");
        }

        // A coroutine ends with its object, as in Unity.
        foreach (var coroutine in coroutines.ToList())
        {
            var owner = coroutine.owner.gameObject;
            if (!owner.activeInHierarchy || !InScene(owner))
            {
                coroutine.done = true;
            }
            else if (!coroutine.done && coroutine.Ready)
            {
                coroutine.Step();
            }
        }
        coroutines.RemoveAll(c => c.done);
        Input.keysDown.Clear();
    }

    /// <summary>
    /// Awake, once, on the behaviours of an active scene object and its children.
    /// </summary>
    internal static void Awaken(GameObject gameObject)
    {
        if (!_playing || !gameObject.activeInHierarchy || !InScene(gameObject))
        {
            return;
        }
        foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
        {
            behaviour.awoken = true;
            Call(behaviour, "Awake");
        }
        foreach (var child in gameObject.transform.children.ToList())
        {
            Awaken(child.gameObject);
        }
    }

    private static bool InScene(GameObject gameObject)
    {
        while (gameObject.transform.parent != null)
        {
            gameObject = gameObject.transform.parent.gameObject;
        }
        return roots.Contains(gameObject);
    }

    internal static List<GameObject> ActiveObjects()
    {
        var found = new List<GameObject>();
        void Visit(GameObject gameObject)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            found.Add(gameObject);
            foreach (var child in gameObject.transform.children)
            {
                Visit(child.gameObject);
            }
        }
        roots.ForEach(Visit);
        return found;
    }

    private static void Call(MonoBehaviour behaviour, string name)
    {
        var key = (behaviour.GetType(), name);
        if (!Methods.TryGetValue(key, out var method))
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                method = type.GetMethod(name, flags);
            }
            Methods[key] = method;
        }
        method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
