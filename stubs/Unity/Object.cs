// Stand-in for Unity's UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; }
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !Dead(o);
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) EngineLoop.ScheduleDestroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            // Marks the GameObject of any component, whether or not it is a root object. Unity
            // keeps only root GameObjects (or components on them) and just warns for any other.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => EngineLoop.FindObjects(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => EngineLoop.FindObjects(typeof(T)).Cast<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, (position, rotation));

        // Copies the object (a GameObject with its children and components, or a component's GameObject):
        // the fields Unity would serialize, references into the copied tree pointed at the copies.
        static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = CloneTree(source, map);
            root.template = true; // no lifecycle calls until the whole copy is in place
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && c is not Transform) CopyFields(c, pair.Value, map, 0);
            root.name = source.name + "(Clone)";
            var t = root.transform;
            t.SetParent(parent, false);
            if (at != null) { t.position = at.Value.pos; t.rotation = at.Value.rot; }
            else if (worldStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
            root.template = false;
            EngineLoop.Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag, template = true };
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).enabledFlag = b.enabledFlag;
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
                cc.template = false;
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new();
        static readonly Type[] baseTypes = { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        // The fields copied: every field of the engine's own types, the public and [SerializeField] ones of the game's.
        static FieldInfo[] CopiedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var k = type; k != null && !baseTypes.Contains(k); k = k.BaseType)
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (k.Assembly == typeof(Object).Assembly
                        || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in CopiedFields(src.GetType()))
                if (TryCopy(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
        }

        static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            switch (v)
            {
                // A null field of a [Serializable] class type stays null in the copy. Unity's
                // serializer never keeps such a field null and gives the clone a new instance
                // instead.
                case null: case string: return true;
                case Object o: result = map.TryGetValue(o, out var m) ? m : o; return true;
                case Delegate d: result = RemapDelegate(d, map); return true;
            }
            var t = v.GetType();
            if (t.IsValueType) return true;
            if (depth > 10) return false;
            // Arrays or lists whose elements are themselves arrays or lists are copied here
            // element by element. Unity's serializer skips such nested collections and leaves the
            // clone's field at its initial value.
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!TryCopy(a.GetValue(i), map, depth + 1, out var e)) return false;
                    copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    if (!TryCopy(item, map, depth + 1, out var e)) return false;
                    copy.Add(e);
                }
                result = copy;
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                // The copy takes the value's runtime type, so a derived instance in a base-typed
                // field stays derived. Without [SerializeReference], Unity's serialization keeps
                // only the field's declared type.
                result = New(t);
                CopyFields(v, result, map, depth + 1);
                return true;
            }
            return false;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
                result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out var target)
                    ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part);
            return result;
        }

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
    }
}
