using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world (Unity's one world per process) with its own PlayerPrefs file.</summary>
public abstract class WorldTest : IDisposable
{
    /// <summary>
    /// Host state is reset before the test as well, so leftovers from an earlier test in the
    /// process cannot leak in.
    /// </summary>
    protected WorldTest()
    {
        Host.Reset();
        // A new GUID per test keeps each test's PlayerPrefs apart from every other test's.
        Host.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "bomb-tests-" + Guid.NewGuid() + ".txt");
    }

    public void Dispose()
    {
        // File.Delete does nothing if the test never wrote the file.
        File.Delete(Host.PlayerPrefsPath);
        Host.Reset();
    }
}

/// <summary>Builds objects as a scene would: inside a scene build, with serialized fields set by the host's serializer.</summary>
public static class Kit
{
    public static void Scene(string name, Action build)
    {
        // A scene must be registered before it can be opened by name.
        Host.RegisterScene(name, build);
        Host.OpenScene(name);
    }

    public static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // With worldPositionStays false, the local transform is kept, so localPosition set later
        // is relative to the parent.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields, given as name/value pairs.</summary>
    public static T Add<T>(this GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        // The fields come as name/value pairs; an odd count fails on the last name.
        for (int i = 0; i < fields.Length; i += 2)
            Host.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    public static T Part<T>(string name, Transform parent, params object[] fields) where T : Component
    {
        return Go(name, parent).Add<T>(fields);
    }
}
