// Stand-in for Unity's player loop: the one world of objects and scenes, the life cycle of components
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, destroys and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneRecord
    {
        public string name;
        public int buildIndex;
    }

    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<SceneRecord> loadedScenes = new List<SceneRecord>();
        internal static readonly List<(string name, Action build)> buildOrder = new List<(string, Action)>();
        internal static readonly SceneRecord dontDestroyOnLoad = new SceneRecord { name = "DontDestroyOnLoad", buildIndex = -1 };
        internal static SceneRecord activeScene;
        internal static SceneRecord buildingScene;
        private static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pendingLoads = new List<(int, LoadSceneMode, AsyncOperation)>();
        private static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true; // a new world: references kept from the old one (static singletons) compare equal to null
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            loadedScenes.Clear();
            buildOrder.Clear();
            pendingLoads.Clear();
            pendingDestroys.Clear();
            coroutines.Clear();
            activeScene = null;
            buildingScene = null;
        }

        #region Messages

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static object Send(Component c, string name)
        {
            var method = Method(c.GetType(), name);
            try
            {
                return method != null ? method.Invoke(c, null) : null;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException); // Unity logs a script's exception and carries on with the frame
                return null;
            }
        }

        internal static void SendToBehaviours(GameObject go, string name)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                if (b.isActiveAndEnabled && !b.destroyed)
                    Send(b, name);
        }

        #endregion

        #region Life cycle

        internal static void Register(GameObject go)
        {
            go.ownScene = buildingScene ?? activeScene;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToList())
                foreach (var go in Hierarchy(child.gameObject))
                    yield return go;
        }

        internal static void ComponentAdded(Component c)
        {
            if (buildingScene == null && c.gameObject.transform != null && c.gameObject.activeInHierarchy)
                Activate(c);
        }

        internal static void Activate(Component c)
        {
            if (buildingScene != null || c.destroyed || !c.gameObject.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Deactivate(Component c, bool stopCoroutines)
        {
            if (c is Behaviour b && b.enableCalled)
            {
                b.enableCalled = false;
                Send(b, "OnDisable");
            }
            if (stopCoroutines && c is MonoBehaviour mb)
                StopCoroutines(mb);
        }

        internal static void ActivationChanged(List<GameObject> activeBefore, IEnumerable<GameObject> hierarchy)
        {
            if (buildingScene != null)
                return;
            foreach (var go in hierarchy.ToList())
            {
                bool was = activeBefore.Contains(go), now = go.activeInHierarchy;
                if (was == now)
                    continue;
                foreach (var c in go.components.ToList())
                {
                    if (now)
                        Activate(c);
                    else
                        Deactivate(c, true);
                }
            }
        }

        internal static IEnumerable<T> FindAll<T>()
        {
            foreach (var go in objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                if (go is T self)
                    yield return self;
                foreach (var c in go.components)
                    if (c is T t && !c.destroyed)
                        yield return t;
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
                pendingDestroys.Add((obj, Time.now + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in Hierarchy(go).Reverse())
                {
                    foreach (var c in child.components.ToList())
                        DestroyComponent(c);
                    child.destroyed = true;
                    objects.Remove(child);
                }
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Transform t)
                DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            Deactivate(c, true);
            if (c.awoken)
                Send(c, "OnDestroy");
            c.destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
            {
                // This stub detaches a child object and keeps it across loads, unlike Unity, which
                // keeps only root objects or components on them and otherwise only logs a warning.
                go.transform.SetParent(null);
                go.ownScene = dontDestroyOnLoad;
            }
        }

        #endregion

        #region Scenes

        internal static int BuildIndexOf(string sceneName)
        {
            int index = buildOrder.FindIndex(s => s.name == sceneName);
            if (index < 0)
                throw new ArgumentException("Scene '" + sceneName + "' is not in the build settings");
            return index;
        }

        internal static AsyncOperation QueueLoad(int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((index, mode, op));
            return op;
        }

        internal static void LoadNow(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var loaded in loadedScenes.ToList())
                    Unload(loaded);
            var record = new SceneRecord { name = buildOrder[index].name, buildIndex = index };
            loadedScenes.Add(record);
            if (activeScene == null)
                activeScene = record;
            int first = objects.Count;
            buildingScene = record;
            try
            {
                buildOrder[index].build();
            }
            finally
            {
                buildingScene = null;
            }
            foreach (var go in objects.Skip(first).ToList())
                foreach (var c in go.components.ToList())
                    Activate(c);
        }

        internal static void Unload(SceneRecord record)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && g.scene == record).ToList())
                DestroyNow(go);
            loadedScenes.Remove(record);
            if (activeScene == record)
                activeScene = loadedScenes.FirstOrDefault();
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                var source = original is Component oc ? oc.gameObject : (GameObject)original;
                var wasBuilding = buildingScene;
                buildingScene = wasBuilding ?? parent?.gameObject.scene ?? activeScene;
                GameObject copy;
                try
                {
                    copy = CopyHierarchy(source, map);
                    foreach (var pair in map.ToList())
                        if (pair.Key is Component from && !(from is Transform))
                            CopyFields(from, pair.Value, typeof(Component), map);
                    copy.name = source.name + "(Clone)";
                    if (parent != null)
                        copy.transform.SetParent(parent, false);
                }
                finally
                {
                    buildingScene = wasBuilding;
                }
                if (wasBuilding == null)
                    foreach (var go in Hierarchy(copy).ToList())
                        foreach (var c in go.components.ToList())
                            Activate(c);
                return (Object)map[original];
            }
            var clone = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            CopyFields(original, clone, typeof(object), map);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            // Of a RectTransform's own values, this stub copies only sizeDelta, while Unity's
            // Instantiate also copies the anchors and the pivot.
            if (source.transform is RectTransform rt)
                ((RectTransform)copy.transform).sizeDelta = rt.sizeDelta;
            foreach (var c in source.components)
                if (!(c is Transform))
                {
                    var cc = copy.components.FirstOrDefault(x => x.GetType() == c.GetType() && !map.ContainsValue(x)) ?? copy.AddComponent(c.GetType());
                    map[c] = cc;
                    if (c is Behaviour b)
                        ((Behaviour)cc).enabled = b.enabled;
                }
            foreach (var child in source.transform.children)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            if (!source.activeSelf)
                copy.SetActive(false);
            return copy;
        }

        /// <summary>
        /// This stub copies every instance field, private and non-serialized ones included, and
        /// clones generic dictionaries too, unlike Unity's Instantiate, which copies only
        /// serialized fields and leaves other fields at the values their initializers give.
        /// </summary>
        private static void CopyFields(object from, object to, Type stopAt, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != stopAt && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Clone(f.GetValue(from), map));
        }

        private static object Clone(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate)
                return value;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Namespace == "UnityEngine"))
                return value;
            if (map.TryGetValue(value, out var mapped))
                return mapped;
            if (value is Object)
                return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Clone(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in list)
                    copy.Add(Clone(item, map));
                return copy;
            }
            if (type.IsGenericType && value is IDictionary dict)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry e in dict)
                    copy.Add(e.Key, Clone(e.Value, map));
                return copy;
            }
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                if (!type.IsValueType)
                    map[value] = copy;
                CopyFields(value, copy, typeof(object), map);
                return copy;
            }
            return value;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner))
                co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return co.steppedFrame < Time.frameCount && Time.now >= co.resumeAt - 1e-6;
            }
        }

        private static void Step(Coroutine co)
        {
            co.waitingOn = null;
            co.resumeAt = 0;
            co.steppedFrame = Time.frameCount;
            while (!co.done)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        co.done = true;
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        co.resumeAt = Time.now + wait.seconds;
                        return;
                    case Coroutine other:
                        if (other.done)
                            continue;
                        co.waitingOn = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                            continue;
                        co.waitingOn = op;
                        return;
                    // A yielded WaitForEndOfFrame falls here and resumes on the next frame in this
                    // stub, unlike Unity, which resumes it at the end of the same frame.
                    default:
                        return;
                }
            }
        }

        #endregion

        #region Frame

        internal static void Frame()
        {
            var loads = pendingLoads.ToList();
            pendingLoads.Clear();
            foreach (var load in loads)
            {
                LoadNow(load.index, load.mode);
                load.op.isDone = true;
            }

            Time.frameCount++;
            Time.now += Time.deltaTime;

            foreach (var b in Behaviours().Where(b => !b.started).ToList())
            {
                if (b.started || !b.isActiveAndEnabled || b.destroyed)
                    continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb)
                    StartCoroutine(mb, routine);
            }

            Host.DispatchInput();

            foreach (var b in Behaviours().Where(b => b.started).ToList())
                if (b.isActiveAndEnabled && !b.destroyed)
                    Send(b, "Update");

            foreach (var co in coroutines.ToList())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                    co.done = true;
                else if (Ready(co))
                    Step(co);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (var b in Behaviours().Where(b => b.started).ToList())
                if (b.isActiveAndEnabled && !b.destroyed)
                    Send(b, "LateUpdate");

            var due = pendingDestroys.Where(d => d.at <= Time.now + 1e-6).ToList();
            pendingDestroys.RemoveAll(d => d.at <= Time.now + 1e-6);
            foreach (var d in due)
                DestroyNow(d.obj);

            Host.EndFrame();
        }

        private static IEnumerable<Behaviour> Behaviours()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>());
        }

        #endregion
    }
}
