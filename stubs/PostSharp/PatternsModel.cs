// Stand-in for PostSharp (PostSharp.Patterns.Model), which no registry serves: the change
// notification attributes. They only mark: stubs/PostSharp.Fody and the served PropertyChanged.Fody
// weave [NotifyPropertyChanged] (002_DorveTo/FodyWeavers.xml). The woven setters raise at once, so
// the services flush nothing because nothing is ever held back.
using System;
using PostSharp.Aspects;

namespace PostSharp.Patterns.Model
{
    /// <summary>Whether derived classes take the aspect with them.</summary>
    public enum InheritanceMode
    {
        Explicit,
    }

    /// <summary>Makes a class raise PropertyChanged for its properties (stubs/PostSharp.Fody weaves it).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    public sealed class NotifyPropertyChangedAttribute : TypeLevelAspect
    {
        public InheritanceMode InheritanceMode { get; set; }
    }

    /// <summary>Says that a member may be read without breaking the dependency analysis.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class SafeForDependencyAnalysisAttribute : Attribute
    {
    }

    /// <summary>Leaves a member out of the automatic change notification.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class IgnoreAutoChangeNotificationAttribute : Attribute
    {
    }

    /// <summary>Says that a field refers to an object that is not part of the owner's state.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class ReferenceAttribute : Attribute
    {
    }

    /// <summary>
    /// Names the properties that a computed property depends on, for the weaver's analysis. The
    /// guard is false when the program runs, so the calls inside it never run.
    /// </summary>
    public static class Depends
    {
        public static bool Guard => false;

        public static void On(params object[] dependencies)
        {
        }
    }

    /// <summary>Services of the change notification.</summary>
    public static class NotifyPropertyChangedServices
    {
        /// <summary>
        /// Raises at once the PropertyChanged events that are waiting for the object. This stand-in
        /// never holds an event back, so there is none waiting.
        /// </summary>
        public static void RaiseEventsImmediate(object instance)
        {
        }
    }
}
