// Stand-in for Unity's script attributes (inspector and editor hints; RequireComponent is honoured by AddComponent).
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type type) => types = new[] { type };
        public RequireComponent(Type type, Type type2) => types = new[] { type, type2 };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        /// <summary>
        /// The height is dropped here, while Unity's SpaceAttribute keeps it in a public height
        /// field.
        /// </summary>
        public SpaceAttribute(float height) { }
    }
}
