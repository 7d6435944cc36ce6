// Stand-ins for Unity's attributes, Time, Debug, Application, Resources and small types.
using System;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    public sealed class TextAreaAttribute : PropertyAttribute { }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    [Flags] public enum HideFlags { NotEditable = 8 }

    public class MissingReferenceException : Exception { }

    public static class Time
    {
        /// <summary>
        /// deltaTime is the fixed Engine.Step in this stub, whereas Unity reports each frame's
        /// measured duration.
        /// </summary>
        public static float deltaTime => Engine.Step;
        public static float time => (float)Engine.time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath = ".";
        /// <summary>
        /// Always false in this stub; in Unity this is true when running inside the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>Prints the address; nothing is opened.</summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, assets, prefabs and inactive objects included.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.All<Object>().Where(type.IsInstanceOfType).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.All<T>().ToArray();
    }
}
