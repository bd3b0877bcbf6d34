// Stand-in for the Unity engine (it can't be had here): Object, Instantiate/Destroy, the copy rules, messages and the frame runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// Makes a private field part of what Instantiate copies.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed, m_Destroying;

        public virtual string name { get => m_Name; set => m_Name = value; }

        // Unity null semantics: a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.m_Destroyed, bn = b is null || b.m_Destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.m_Destroyed;
        /// <summary>
        /// Unity's Equals treats a destroyed object as equal to null, as its == does; here Equals
        /// compares references only.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Clone(original, null, false, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool stays, bool place, Vector3 pos, Quaternion rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot is null)
            {
                Object copy;
                if (original is Material mat) copy = new Material(mat);
                else
                {
                    copy = (Object)Serial.New(original.GetType());
                    map[original] = copy;
                    Serial.CopyFields(original, copy, original.GetType(), map, false, 0);
                }
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneShell(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) Serial.CopyFields(c, pair.Value, c.GetType(), map, false, 0);
            Transform t = root.transform, st = srcRoot.transform;
            if (place) { t.m_LocalPosition = pos; t.m_LocalRotation = rot; }
            else if (parent is not null && stays) { t.m_LocalPosition = st.position; t.m_LocalRotation = st.rotation; t.m_LocalScale = st.lossyScale; }
            if (parent) t.Attach(parent, stays);
            GameObject.Awaken(root);
            return original is Component ? map[original] : root;
        }

        // New objects and components for the hierarchy, recorded in map; fields are copied afterwards.
        static GameObject CloneShell(GameObject src, Dictionary<Object, Object> map)
        {
            var st = src.transform;
            var go = st is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            var t = go.transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            map[src] = go; map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
            }
            foreach (var child in st.m_Children) CloneShell(child.gameObject, map).transform.Attach(t, false);
            return go;
        }

        // Both act at once here.
        public static void Destroy(Object obj) => DestroyImmediate(obj);
        /// <summary>
        /// Destroy forwards straight here, while Unity's Destroy waits until after the current
        /// frame's updates, so the object still tests non-null until then; code relying on that
        /// delay behaves differently here.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            // Destroying a Transform is silently ignored here; Unity reports an error instead.
            if (!obj || obj.m_Destroying || obj is Transform) return;
            obj.m_Destroying = true;
            if (obj is GameObject go)
            {
                var all = go.GetComponentsInChildren<Component>(true);
                foreach (var c in all) c.m_Destroying = c.m_GameObject.m_Destroying = true;
                try { foreach (var c in all) if (c.m_Awoken && !c.m_Destroyed) Messages.Send(c, "OnDestroy"); }
                finally
                {
                    var t = go.transform;
                    t.m_Parent?.m_Children.Remove(t);
                    t.m_Parent = null;
                    foreach (var c in all) { Messages.Kill(c); c.m_GameObject.m_Destroyed = true; }
                    go.m_Destroyed = true;
                }
            }
            else if (obj is Component comp)
            {
                // Only OnDestroy is sent; Unity sends OnDisable to an enabled, active behaviour
                // before OnDestroy.
                try { if (comp.m_Awoken) Messages.Send(comp, "OnDestroy"); }
                finally { comp.m_GameObject?.m_Components.Remove(comp); Messages.Kill(comp); }
            }
            else obj.m_Destroyed = true;
        }
    }

    // Messages (Awake/Update/OnDestroy) found by reflection, and the registry of live components with Update.
    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new();
        internal static readonly List<Component> Updaters = new();

        static MethodInfo Find(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out var found)) return found;
                MethodInfo m = null;
                for (var t = type; m is null && t is not null && t != typeof(Component); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                    if (m is not null && m.IsGenericMethodDefinition) m = null;
                }
                return s_Cache[(type, name)] = m;
            }
        }

        internal static void Send(Component c, string message)
        {
            var m = Find(c.GetType(), message);
            if (m is null) return;
            // An exception from Awake, Update or OnDestroy propagates to the caller here; Unity
            // logs it and carries on with the remaining objects.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) when (e.InnerException is not null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void Wake(Component c)
        {
            c.m_Awoken = true;
            if (Find(c.GetType(), "Update") is not null) lock (Updaters) Updaters.Add(c);
            Send(c, "Awake");
        }

        internal static void Kill(Component c)
        {
            c.m_Destroyed = true;
            lock (Updaters) Updaters.Remove(c);
        }
    }

    public static class Time
    {
        /// <summary>
        /// These are plain writable fields set by FrameRunner, while Unity's Time values are
        /// read-only properties.
        /// </summary>
        public static float deltaTime;
        public static float time;
        public static int frameCount;
    }

    /// Drives frames by hand: Step calls Update on live, awoken, active (and enabled) components.
    public static class FrameRunner
    {
        public static int FrameCount;

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount = ++FrameCount;
            Component[] live;
            lock (Messages.Updaters) live = Messages.Updaters.ToArray();
            foreach (var c in live)
                if (!c.m_Destroyed && c.m_GameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                    Messages.Send(c, "Update");
        }
    }

    // Instantiate's field copy, modelled on Unity serialisation.
    static class Serial
    {
        static readonly HashSet<Type> s_Stop = new()
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(Transform), typeof(object), typeof(ValueType),
        };
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        // all: every non-[NonSerialized] field ([Serializable] classes, structs); else public or [SerializeField] only.
        internal static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, bool all, int depth)
        {
            for (var t = type; t is not null && !s_Stop.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    // Readonly fields pass this check and are copied here; Unity's serializer
                    // never copies readonly fields.
                    if (f.IsNotSerialized || !(all || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
                }
        }

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        static bool IsSerializableClass(Type t) => t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Copyable(Type t) => typeof(Object).IsAssignableFrom(t) || IsPlain(t) || t.IsValueType || IsSerializableClass(t)
            || (ElementOf(t) is Type e && Copyable(e));

        // False means "not copied": the field keeps the new instance's value.
        static bool TryCopy(object v, Type declared, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            // A null field stays null in the copy, while Unity's serializer gives a field of a
            // [Serializable] class type a new default instance and a null array or List an empty
            // one.
            if (v is null) return Copyable(declared);
            if (v is Object o) { if (map is not null && map.TryGetValue(o, out var c)) r = c; return true; }
            var t = v.GetType();
            if (IsPlain(t)) return true;
            if (depth > 10) return false;
            if (ElementOf(t) is Type e)
            {
                if (!Copyable(e)) return false;
                var src = (IList)v;
                var dst = t.IsArray ? Array.CreateInstance(e, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    if (!TryCopy(src[i], e, map, depth + 1, out var x)) x = e.IsValueType ? Activator.CreateInstance(e) : null;
                    if (t.IsArray) dst[i] = x; else dst.Add(x);
                }
                r = dst;
                return true;
            }
            if (t.IsValueType) { CopyFields(v, v, t, map, true, depth + 1); return true; } // v is already a boxed copy
            if (!IsSerializableClass(t)) return false;
            r = New(t);
            CopyFields(v, r, t, map, true, depth + 1);
            return true;
        }
    }
}
