// Stand-in for PostSharp (PostSharp.Aspects), which no registry serves. No weaver runs here: the
// aspect base classes are attributes whose advice methods do the plain default (proceed to the
// intercepted body), and the argument classes carry the instance, arguments, method and return
// value from the woven call sites to the aspect and on to the binding.
using System;
using System.Reflection;
using System.Threading.Tasks;
using PostSharp.Reflection;

namespace PostSharp.Aspects
{
    /// <summary>The arguments of an intercepted call; the typed subclasses hold them as fields.</summary>
    public abstract class Arguments
    {
        /// <summary>The arguments of a call that takes none.</summary>
        public static readonly Arguments Empty = new NoArguments();

        private sealed class NoArguments : Arguments
        {
        }
    }

    /// <summary>What every advice receives: the instance the call is made on.</summary>
    public abstract class AdviceArgs
    {
        protected AdviceArgs(object instance)
        {
            Instance = instance;
        }

        public object Instance { get; set; }

        /// <summary>Identifies the intercepted declaration.</summary>
        public DeclarationIdentifier DeclarationIdentifier { get; set; }
    }

    /// <summary>The arguments of an intercepted method call.</summary>
    public abstract class MethodInterceptionArgs : AdviceArgs
    {
        protected MethodInterceptionArgs(object instance, Arguments arguments)
            : base(instance)
        {
            Arguments = arguments;
        }

        public Arguments Arguments { get; set; }

        public MethodBase Method { get; set; }

        /// <summary>Runs the intercepted body with the current instance and arguments.</summary>
        public abstract Task ProceedAsync();
    }

    /// <summary>The arguments that OnMethodBoundaryAspect advice receives.</summary>
    public class MethodExecutionArgs : AdviceArgs
    {
        public MethodExecutionArgs(object instance, Arguments arguments)
            : base(instance)
        {
            Arguments = arguments;
        }

        public Arguments Arguments { get; set; }

        public MethodBase Method { get; set; }

        /// <summary>The exception the method threw, for OnException advice.</summary>
        public Exception Exception { get; set; }
    }

    /// <summary>The arguments of an intercepted property or field read.</summary>
    public abstract class LocationInterceptionArgs : AdviceArgs
    {
        protected LocationInterceptionArgs(object instance, Arguments index)
            : base(instance)
        {
            Index = index;
        }

        public Arguments Index { get; }

        /// <summary>The value read (after ProceedGetValue) or to be returned to the reader.</summary>
        public abstract object Value { get; set; }

        /// <summary>Reads the location's own value into Value.</summary>
        public abstract void ProceedGetValue();
    }

    /// <summary>Describes an aspect instance at build time.</summary>
    public class AspectInfo
    {
    }

    /// <summary>Base of every aspect: an attribute.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public abstract class Aspect : Attribute
    {
    }

    /// <summary>An aspect on a type, initialized with that type when it is first used.</summary>
    public abstract class TypeLevelAspect : Aspect
    {
        public virtual void RuntimeInitialize(Type type)
        {
        }
    }

    /// <summary>An aspect on a method, initialized with that method.</summary>
    public abstract class MethodLevelAspect : Aspect
    {
        public virtual void RuntimeInitialize(MethodBase method)
        {
        }
    }

    /// <summary>Wraps a method's body; OnEntry runs before it.</summary>
    public abstract class OnMethodBoundaryAspect : MethodLevelAspect
    {
        public virtual void OnEntry(MethodExecutionArgs args)
        {
        }
    }

    /// <summary>Replaces a method's body by OnInvokeAsync, which by default proceeds to the body.</summary>
    public abstract class MethodInterceptionAspect : MethodLevelAspect
    {
        public virtual Task OnInvokeAsync(MethodInterceptionArgs args)
        {
            return args.ProceedAsync();
        }
    }

    /// <summary>Intercepts reads of a property or field: OnGetValue by default reads the location.</summary>
    public abstract class LocationInterceptionAspect : Aspect
    {
        public virtual void OnGetValue(LocationInterceptionArgs args)
        {
            args.ProceedGetValue();
        }

        /// <summary>Checks that the aspect may stand on the location; false leaves it off.</summary>
        public virtual bool CompileTimeValidate(LocationInfo locationInfo)
        {
            return true;
        }

        /// <summary>Prepares the aspect for its location before its first use.</summary>
        public virtual void CompileTimeInitialize(LocationInfo targetLocation, AspectInfo aspectInfo)
        {
        }
    }
}
