// Unity's scene and prefab files hold every serialized reference of the game's components; none is in the commit.
// A reference that no job needs to point somewhere particular is filled here generically:
// a fresh object of the field's type, named after the field, a child of its owner, or a template (a prefab)
// when the code instantiates it; a list of objects gets one; missing art is a blank Sprite. Unity's defaults for
// the rest: "" for a string, an empty array, a new serializable object.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Fill
    {
        // Fields that the code instantiates and whose names say neither "prefab" nor "...Fx".
        public static readonly HashSet<string> Prefabs = new HashSet<string> {
            "introCinematic", "skillRangeView", "skillAura", "waterSplash", "mCourier", "equipCharacterView",
            "characterCard", "artifactView", "artifactRowList", "mAttributesStaticPanel",
            "mResetDetail", "mRootForNonCanvasObj", "mRelatedUIObj", "firstStar", "skillFxLeft", "skillFxRight" };
        // GameObject prefabs whose copies the code asks for a component of the game's: that component.
        public static readonly Dictionary<string, string> Carries = new Dictionary<string, string> {
            { "mItemPrefab", "IdleDefense.ItemOnWheel" }, { "mCourierEggPrefab", "IdleDefense.CourierEgg" }, { "mRelatedUIObj", "UnityEngine.UI.Button" } };
        // Assets that every reference of their type points at (the one PrefabCollection).
        public static readonly Dictionary<Type, Object> Shared = new Dictionary<Type, Object>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static bool IsGame(Type t) { return t.Assembly.GetName().Name == "Assembly-CSharp"; }

        public static bool IsPrefab(string name)
        {
            return name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.EndsWith("Fx") || Prefabs.Contains(name);
        }

        // AddComponent (the stand-in adds what it requires), with the renderer that Unity's ParticleSystem and Spine's view carry.
        public static Component Add(GameObject go, Type t)
        {
            Component c = go.GetComponent(t);
            if (c != null) return c;
            c = go.AddComponent(t);
            if (c is SpriteRenderer r) r.sprite = new Sprite { name = go.name };
            if (c is UnityEngine.UI.Image i) i.sprite = new Sprite { name = go.name };
            if (c is UnityEngine.UI.Button)  // its graphic and its label
            {
                Add(go, typeof(UnityEngine.UI.Image));
                GameObject label = Child("Text", go.transform);
                Add(label, typeof(UnityEngine.UI.Text));
                Add(label, typeof(UnityEngine.UI.Outline));
            }
            if ((t == typeof(ParticleSystem) || t.Name == "SkeletonAnimation") && go.GetComponent<Renderer>() == null)
                go.AddComponent<MeshRenderer>();
            return c;
        }

        public static T Add<T>(GameObject go) where T : Component { return (T)Add(go, typeof(T)); }

        static Type Concrete(Type t)
        {
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(UnityEngine.UI.Graphic) || t == typeof(UnityEngine.UI.MaskableGraphic)) return typeof(UnityEngine.UI.Image);
            return t.IsAbstract ? null : t;
        }

        // Every object the host makes carries a RectTransform, as Unity's UI objects do (the game asks them for it).
        public static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = EngineLoop.NewPrefab(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        // A child (or a template) holding a component of type t, its own references filled.
        public static Object Make(Type t, string name, Transform parent, bool prefab, int depth)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                so.name = name;
                Fields(so, parent, depth);
                return so;
            }
            if (t == typeof(Sprite)) return new Sprite { name = name };  // missing art: a blank placeholder
            if (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || Concrete(t) == null)) return null;
            GameObject go = prefab ? Prefab(name) : Child(name, parent);
            if (t == typeof(GameObject)) return go;
            Component c = Add(go, Concrete(t));
            if (t == typeof(RectTransform)) Add(go, typeof(UnityEngine.UI.Image));  // a UI element: drawn (bars, frames)
            Components(go, depth);
            return c;
        }

        public static T Make<T>(string name, Transform parent, bool prefab = false, int depth = 3) where T : Object
        {
            return (T)Make(typeof(T), name, parent, prefab, depth);
        }

        public static void Components(GameObject go, int depth)
        {
            foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
                if (IsGame(c.GetType())) Fields(c, go.transform, depth);
        }

        public static void Fields(object o, Transform owner, int depth)
        {
            for (Type t = o.GetType(); t != null && IsGame(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized || f.IsInitOnly) continue;
                    Type ft = f.FieldType;
                    object v = f.GetValue(o);
                    if (typeof(Object).IsAssignableFrom(ft))
                    {
                        if ((v as Object) != null) continue;
                        if (Shared.TryGetValue(ft, out Object shared)) f.SetValue(o, shared);
                        else if (depth > 0) f.SetValue(o, Make(ft, f.Name, owner, IsPrefab(f.Name), depth - 1));
                        if (depth > 0 && ft == typeof(GameObject) && Carries.TryGetValue(f.Name, out string carried))
                        {
                            Add((GameObject)f.GetValue(o), f.DeclaringType.Assembly.GetType(carried) ?? typeof(GameObject).Assembly.GetType(carried));
                            Components((GameObject)f.GetValue(o), depth - 1);
                        }
                    }
                    else if (depth > 0 && Element(ft) is Type et && (typeof(Component).IsAssignableFrom(et) || et == typeof(Sprite) || et == typeof(string))
                        && (v == null || ((System.Collections.IList)v).Count == 0))
                    {
                        // a list set in the scene: one element (a child inactive until the code takes it up)
                        object e = et == typeof(string) ? "" : Make(et, f.Name + "[0]", owner, IsPrefab(f.Name), depth - 1);
                        if (e == null) continue;
                        if (e is Component ec && !IsPrefab(f.Name)) ec.gameObject.SetActive(false);
                        System.Collections.IList list = ft.IsArray ? Array.CreateInstance(et, 1) : (System.Collections.IList)Activator.CreateInstance(ft);
                        if (ft.IsArray) list[0] = e; else list.Add(e);
                        f.SetValue(o, list);
                    }
                    else if (v == null)
                    {
                        if (ft == typeof(string)) f.SetValue(o, "");
                        else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (Serialized(ft))
                        {
                            v = Activator.CreateInstance(ft);
                            f.SetValue(o, v);
                            if (depth > 0) Fields(v, owner, depth - 1);
                        }
                    }
                    else if (depth > 0 && IsGame(ft) && ft.IsClass && !typeof(Delegate).IsAssignableFrom(ft)) Fields(v, owner, depth - 1);
                }
        }

        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Serialized(Type t)
        {
            if (!t.IsClass || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return (IsGame(t) && t.IsSerializable) || (t.Namespace ?? "").StartsWith("UnityEngine");
        }

        // Sets a serialized field by name, public or private, declared on the type or a base.
        public static void Set(object o, string field, object value)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, All);
                if (f != null) { f.SetValue(o, value); return; }
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }

        public static object Value(object o, string field)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, All);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, field);
        }
    }
}
