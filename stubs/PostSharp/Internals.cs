// Stand-in for PostSharp (PostSharp.Aspects.Internals), which no registry serves: the runtime
// classes that PostSharp-woven code calls. The woven call site packs the arguments, names the
// binding (a generated class that calls the original body) and hands the args to the aspect; an
// aspect that proceeds reaches the binding with the instance and the arguments, and the result of
// the body comes back on the args.
using System;
using System.Threading.Tasks;
using PostSharp.Reflection;

namespace PostSharp.Aspects.Internals
{
    /// <summary>Marks the classes and members that the weaver generates.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public sealed class DebuggerAspectGeneratedCodeAttribute : Attribute
    {
    }

    /// <summary>The arguments of a call that takes one.</summary>
    public sealed class Arguments<T0> : Arguments
    {
        public T0 Arg0;
    }

    /// <summary>The arguments of a call that takes two.</summary>
    public sealed class Arguments<T0, T1> : Arguments
    {
        public T0 Arg0;

        public T1 Arg1;
    }

    /// <summary>Calls the original body of an async method that returns Task.</summary>
    public abstract class AsyncMethodBinding
    {
        public abstract Task InvokeAsync(ref object instance, Arguments arguments, object aspectArgs);
    }

    /// <summary>Calls the original body of an async method that returns Task&lt;T&gt;.</summary>
    public abstract class AsyncMethodBinding<T>
    {
        public abstract Task<T> InvokeAsync(ref object instance, Arguments arguments, object aspectArgs);
    }

    /// <summary>Reads the original value of a property.</summary>
    public abstract class LocationBinding<T>
    {
        public abstract DeclarationIdentifier DeclarationIdentifier { get; }

        public abstract LocationInfo LocationInfo { get; }

        public abstract T GetValue(ref object instance, Arguments index, object aspectArgs);
    }

    /// <summary>A binding that the generated aspect holders keep beside their aspects.</summary>
    public abstract class AspectBinding
    {
    }

    /// <summary>Interception args of an async method returning Task: proceeding runs the body through TypedBinding.</summary>
    public sealed class AsyncMethodInterceptionArgsImpl : MethodInterceptionArgs
    {
        public AsyncMethodInterceptionArgsImpl(object instance, Arguments arguments)
            : base(instance, arguments)
        {
        }

        public AsyncMethodBinding TypedBinding { get; set; }

        public override Task ProceedAsync()
        {
            object instance = Instance;
            Task task = TypedBinding.InvokeAsync(ref instance, Arguments, this);
            Instance = instance;
            return task;
        }
    }

    /// <summary>Interception args of an async method returning Task&lt;T&gt;: the body's result lands in TypedReturnValue.</summary>
    public sealed class AsyncMethodInterceptionArgsImpl<T> : MethodInterceptionArgs
    {
        public AsyncMethodInterceptionArgsImpl(object instance, Arguments arguments)
            : base(instance, arguments)
        {
        }

        public AsyncMethodBinding<T> TypedBinding { get; set; }

        public T TypedReturnValue { get; set; }

        public override async Task ProceedAsync()
        {
            object instance = Instance;
            Task<T> task = TypedBinding.InvokeAsync(ref instance, Arguments, this);
            Instance = instance;
            TypedReturnValue = await task;
        }
    }

    /// <summary>Interception args of a property read: ProceedGetValue reads through TypedBinding into TypedValue.</summary>
    public sealed class LocationInterceptionArgsImpl<T> : LocationInterceptionArgs
    {
        public LocationInterceptionArgsImpl(object instance, Arguments index)
            : base(instance, index)
        {
        }

        public LocationBinding<T> TypedBinding { get; set; }

        public T TypedValue { get; set; }

        public override object Value
        {
            get => TypedValue;
            set => TypedValue = (T)value;
        }

        public override void ProceedGetValue()
        {
            object instance = Instance;
            TypedValue = TypedBinding.GetValue(ref instance, Index, this);
            Instance = instance;
        }
    }
}
