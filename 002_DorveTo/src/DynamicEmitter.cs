/*
 * Builds delegates at run time from DynamicMethod IL: invokers for methods and constructors,
 * parameterless factories, and getters and setters for fields and properties. One shared instance
 * is handed out by GetInstance. Each public Create method gets a DynamicMethod from
 * CreateDynamicMethod, has a private generator emit its body, and then binds it to the delegate
 * type. Inputs arrive as object and are converted with the ILGeneratorExtensions helpers. Results
 * go back as object through EmitBoxOrCast.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

internal sealed class DynamicEmitter : MemberAccessorFactory
{
    private static readonly DynamicEmitter instance;

    static DynamicEmitter()
    {
        instance = new DynamicEmitter();
    }

    internal static DynamicEmitter GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The method is attached to the owner type, or to the owner's module when the owner is an
    /// interface. Passing true skips JIT visibility checks, so non-public members of the owner can
    /// be reached.
    /// </summary>
    private static DynamicMethod CreateDynamicMethod(string name, Type returnType, Type[] parameterTypes, Type owner)
    {
        if (ReflectionExtensions.IsInterfaceType(owner))
        {
            return new DynamicMethod(name, returnType, parameterTypes, owner.Module, true);
        }
        return new DynamicMethod(name, returnType, parameterTypes, owner, true);
    }

    public override ParamsHandler<object> CreateDelegateInvoker(MethodBase method)
    {
        // The argument array is parameter 0 and there is no target parameter.
        DynamicMethod dynamicMethod = CreateDynamicMethod(method.ToString(), typeof(object), new Type[] { typeof(object[]) }, method.DeclaringType);
        ILGenerator generator = dynamicMethod.GetILGenerator();
        GenerateMethodCallIL(method, generator, 0);
        return (ParamsHandler<object>)dynamicMethod.CreateDelegate(typeof(ParamsHandler<object>));
    }

    public override BinderInvoker<T, object> CreateMethodInvoker<T>(MethodBase method)
    {
        // The target is parameter 0 and the argument array is parameter 1, which is why argsIndex
        // is 1.
        DynamicMethod dynamicMethod = CreateDynamicMethod(method.ToString(), typeof(object), new Type[] { typeof(object), typeof(object[]) }, method.DeclaringType);
        ILGenerator generator = dynamicMethod.GetILGenerator();
        GenerateMethodCallIL(method, generator, 1);
        return (BinderInvoker<T, object>)dynamicMethod.CreateDelegate(typeof(BinderInvoker<T, object>));
    }

    private void GenerateMethodCallIL(MethodBase method, ILGenerator generator, int argsIndex)
    {
        ParameterInfo[] parameters = method.GetParameters();

        // Arity guard: a method with 2 parameters called with a 3-element array throws
        // TargetParameterCountException before any argument is touched.
        Label argsOk = generator.DefineLabel();
        generator.Emit(OpCodes.Ldarg, argsIndex);
        generator.Emit(OpCodes.Ldlen);
        generator.Emit(OpCodes.Ldc_I4, parameters.Length);
        generator.Emit(OpCodes.Beq, argsOk);
        generator.Emit(OpCodes.Newobj, typeof(TargetParameterCountException).GetConstructor(Type.EmptyTypes));
        generator.Emit(OpCodes.Throw);
        generator.MarkLabel(argsOk);

        // An instance call needs its target below the arguments on the stack, so the target is
        // converted before the argument loop.
        if (!method.IsConstructor && !method.IsStatic)
        {
            ILGeneratorExtensions.EmitUnboxOrCast(generator, method.DeclaringType);
        }

        // These two locals are declared once and reused by every by-value parameter. By-ref and
        // default locals are declared per parameter.
        LocalBuilder convertibleLocal = generator.DeclareLocal(typeof(IConvertible));
        LocalBuilder argLocal = generator.DeclareLocal(typeof(object));

        for (int i = 0; i < parameters.Length; i++)
        {
            ParameterInfo parameter = parameters[i];
            Type parameterType = parameter.ParameterType;

            // A by-ref parameter is passed as the address of a local of its element type. An out
            // parameter skips the load, so the callee gets a fresh local. Nothing copies what the
            // callee writes back into the array.
            if (parameterType.IsByRef)
            {
                parameterType = parameterType.GetElementType();
                LocalBuilder byRefLocal = generator.DeclareLocal(parameterType);

                if (!parameter.IsOut)
                {
                    ILGeneratorExtensions.EmitLoadArgElement(generator, argsIndex, i);

                    // Unboxing a null element into a value type would throw, so null leaves the
                    // local at its default through initobj. Brtrue consumes the loaded element,
                    // which is why it is loaded again on the non-null path.
                    if (ReflectionExtensions.IsValueTypeKind(parameterType))
                    {
                        Label notNull = generator.DefineLabel();
                        Label done = generator.DefineLabel();
                        generator.Emit(OpCodes.Brtrue_S, notNull);
                        generator.Emit(OpCodes.Ldloca_S, byRefLocal);
                        generator.Emit(OpCodes.Initobj, parameterType);
                        generator.Emit(OpCodes.Br_S, done);
                        generator.MarkLabel(notNull);
                        ILGeneratorExtensions.EmitLoadArgElement(generator, argsIndex, i);
                        ILGeneratorExtensions.EmitUnboxAnyOrCast(generator, parameterType);
                        generator.Emit(OpCodes.Stloc_S, byRefLocal);
                        generator.MarkLabel(done);
                    }
                    else
                    {
                        ILGeneratorExtensions.EmitUnboxAnyOrCast(generator, parameterType);
                        generator.Emit(OpCodes.Stloc_S, byRefLocal);
                    }
                }

                generator.Emit(OpCodes.Ldloca_S, byRefLocal);
            }
            else if (ReflectionExtensions.IsValueTypeKind(parameterType))
            {
                ILGeneratorExtensions.EmitLoadArgElement(generator, argsIndex, i);
                generator.Emit(OpCodes.Stloc_S, argLocal);

                Label notNull = generator.DefineLabel();
                Label done = generator.DefineLabel();
                generator.Emit(OpCodes.Ldloc_S, argLocal);
                generator.Emit(OpCodes.Brtrue_S, notNull);

                LocalBuilder defaultLocal = generator.DeclareLocal(parameterType);
                generator.Emit(OpCodes.Ldloca_S, defaultLocal);
                generator.Emit(OpCodes.Initobj, parameterType);
                generator.Emit(OpCodes.Ldloc_S, defaultLocal);
                generator.Emit(OpCodes.Br_S, done);

                generator.MarkLabel(notNull);

                // For primitives, the code looks up an IConvertible method named from a resolved
                // prefix plus parameterType.Name that takes an IFormatProvider. If no such method
                // exists, it falls through to plain unboxing.
                if (ReflectionExtensions.IsPrimitiveType(parameterType))
                {
                    MethodInfo toParameterTypeMethod = typeof(IConvertible).GetMethod(StringResolver.ResolveString(-1973362316) + parameterType.Name, new Type[] { typeof(IFormatProvider) });
                    if (toParameterTypeMethod != null)
                    {
                        Label notConvertible = generator.DefineLabel();
                        generator.Emit(OpCodes.Ldloc_S, argLocal);
                        generator.Emit(OpCodes.Isinst, parameterType);
                        // An element that already has the exact parameter type jumps to the plain
                        // unbox below, so no conversion runs.
                        generator.Emit(OpCodes.Brtrue_S, notConvertible);

                        generator.Emit(OpCodes.Ldloc_S, argLocal);
                        generator.Emit(OpCodes.Isinst, typeof(IConvertible));
                        generator.Emit(OpCodes.Stloc_S, convertibleLocal);
                        generator.Emit(OpCodes.Ldloc_S, convertibleLocal);
                        // Elements that are not IConvertible also fall to the plain unbox below.
                        generator.Emit(OpCodes.Brfalse_S, notConvertible);

                        generator.Emit(OpCodes.Ldloc_S, convertibleLocal);
                        // A null format provider is passed to the conversion.
                        generator.Emit(OpCodes.Ldnull);
                        generator.Emit(OpCodes.Callvirt, toParameterTypeMethod);
                        generator.Emit(OpCodes.Br_S, done);

                        generator.MarkLabel(notConvertible);
                    }
                }

                generator.Emit(OpCodes.Ldloc_S, argLocal);
                ILGeneratorExtensions.EmitUnboxAnyOrCast(generator, parameterType);

                generator.MarkLabel(done);
            }
            else
            {
                // Reference-type parameters are only cast.
                ILGeneratorExtensions.EmitLoadArgElement(generator, argsIndex, i);
                ILGeneratorExtensions.EmitUnboxAnyOrCast(generator, parameterType);
            }
        }

        if (method.IsConstructor)
        {
            generator.Emit(OpCodes.Newobj, (ConstructorInfo)method);
        }
        else
        {
            ILGeneratorExtensions.EmitMethodCall(generator, (MethodInfo)method);
        }

        // A constructor yields its declaring type, so a struct constructor's result is boxed.
        Type returnType = method.IsConstructor ? method.DeclaringType : ((MethodInfo)method).ReturnType;
        if (returnType != typeof(void))
        {
            ILGeneratorExtensions.EmitBoxOrCast(generator, returnType);
        }
        else
        {
            // Void methods push null, so the delegate always has an object to return.
            generator.Emit(OpCodes.Ldnull);
        }

        ILGeneratorExtensions.EmitReturn(generator);
    }

    public override Func<T> CreateFactory<T>(Type type)
    {
        DynamicMethod dynamicMethod = CreateDynamicMethod(StringResolver.ResolveString(-1973196772) + type.FullName, typeof(T), Type.EmptyTypes, type);
        // InitLocals makes the value-type local in the generated factory start zeroed.
        dynamicMethod.InitLocals = true;
        ILGenerator generator = dynamicMethod.GetILGenerator();
        GenerateCreateDefaultConstructorIL(type, generator, typeof(T));
        return (Func<T>)dynamicMethod.CreateDelegate(typeof(Func<T>));
    }

    private void GenerateCreateDefaultConstructorIL(Type type, ILGenerator generator, Type delegateType)
    {
        // A value type is returned as its zeroed default and no constructor runs. It is boxed only
        // when T differs. For example, T = object with a struct type boxes it, while T equal to
        // that struct returns it unboxed.
        if (ReflectionExtensions.IsValueTypeKind(type))
        {
            generator.DeclareLocal(type);
            generator.Emit(OpCodes.Ldloc_0);
            if (type != delegateType)
            {
                generator.Emit(OpCodes.Box, type);
            }
        }
        else
        {
            // Reference types need a parameterless constructor of any visibility. Without one, an
            // ArgumentException naming the type is thrown when the factory is created, not when it
            // is called.
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor == null)
            {
                throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973196767), CultureInfo.InvariantCulture, type));
            }
            generator.Emit(OpCodes.Newobj, constructor);
        }

        ILGeneratorExtensions.EmitReturn(generator);
    }

    public override Func<T, object> CreateGetter<T>(PropertyInfo property)
    {
        DynamicMethod dynamicMethod = CreateDynamicMethod(StringResolver.ResolveString(-1973196330) + property.Name, typeof(object), new Type[] { typeof(T) }, property.DeclaringType);
        ILGenerator generator = dynamicMethod.GetILGenerator();
        GeneratePropertyGetterIL(property, generator);
        return (Func<T, object>)dynamicMethod.CreateDelegate(typeof(Func<T, object>));
    }

    private void GeneratePropertyGetterIL(PropertyInfo property, ILGenerator generator)
    {
        // Non-public getters are accepted. A property with no getter throws ArgumentException
        // here.
        MethodInfo getMethod = property.GetGetMethod(true);
        if (getMethod == null)
        {
            throw new ArgumentException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973196324), CultureInfo.InvariantCulture, property.Name));
        }

        // Static getters ignore the target argument.
        if (!getMethod.IsStatic)
        {
            ILGeneratorExtensions.EmitUnboxOrCast(generator, property.DeclaringType);
        }

        ILGeneratorExtensions.EmitMethodCall(generator, getMethod);
        // The value is boxed for value-type properties, so for example an int comes back as a
        // boxed int.
        ILGeneratorExtensions.EmitBoxOrCast(generator, property.PropertyType);
        ILGeneratorExtensions.EmitReturn(generator);
    }

    public override Func<T, object> CreateGetter<T>(FieldInfo field)
    {
        // A const field has no storage to load, so its value is read once through reflection. The
        // delegate returns that same object for any target.
        if (field.IsLiteral)
        {
            object constantValue = field.GetValue(null);
            return target => constantValue;
        }

        DynamicMethod dynamicMethod = CreateDynamicMethod(StringResolver.ResolveString(-1973196330) + field.Name, typeof(T), new Type[] { typeof(object) }, field.DeclaringType);
        ILGenerator generator = dynamicMethod.GetILGenerator();
        GenerateFieldGetterIL(field, generator);
        return (Func<T, object>)dynamicMethod.CreateDelegate(typeof(Func<T, object>));
    }

    private void GenerateFieldGetterIL(FieldInfo field, ILGenerator generator)
    {
        // Instance fields convert the target and use ldfld. Static fields use ldsfld and ignore
        // the target.
        if (!field.IsStatic)
        {
            ILGeneratorExtensions.EmitUnboxOrCast(generator, field.DeclaringType);
            generator.Emit(OpCodes.Ldfld, field);
        }
        else
        {
            generator.Emit(OpCodes.Ldsfld, field);
        }

        ILGeneratorExtensions.EmitBoxOrCast(generator, field.FieldType);
        ILGeneratorExtensions.EmitReturn(generator);
    }

    public override Action<T, object> CreateSetter<T>(FieldInfo field)
    {
        // A null return type makes the dynamic method void, matching Action<T, object>.
        DynamicMethod dynamicMethod = CreateDynamicMethod(StringResolver.ResolveString(-1973196415) + field.Name, null, new Type[] { typeof(T), typeof(object) }, field.DeclaringType);
        ILGenerator generator = dynamicMethod.GetILGenerator();
        EmitFieldSetter(field, generator);
        return (Action<T, object>)dynamicMethod.CreateDelegate(typeof(Action<T, object>));
    }

    /// <summary>
    /// Shared emit routine, also reachable from outside this class. It expects the target as
    /// argument 0 and the value as argument 1.
    /// </summary>
    internal static void EmitFieldSetter(FieldInfo field, ILGenerator generator)
    {
        if (!field.IsStatic)
        {
            ILGeneratorExtensions.EmitUnboxOrCast(generator, field.DeclaringType);
        }

        // The value is loaded after the target so that stfld finds target then value on the stack.
        generator.Emit(OpCodes.Ldarg_1);
        ILGeneratorExtensions.EmitUnboxAnyOrCast(generator, field.FieldType);

        if (!field.IsStatic)
        {
            generator.Emit(OpCodes.Stfld, field);
        }
        else
        {
            generator.Emit(OpCodes.Stsfld, field);
        }

        ILGeneratorExtensions.EmitReturn(generator);
    }

    public override Action<T, object> CreateSetter<T>(PropertyInfo property)
    {
        DynamicMethod dynamicMethod = CreateDynamicMethod(StringResolver.ResolveString(-1973196415) + property.Name, null, new Type[] { typeof(T), typeof(object) }, property.DeclaringType);
        ILGenerator generator = dynamicMethod.GetILGenerator();
        EmitPropertySetter(property, generator);
        return (Action<T, object>)dynamicMethod.CreateDelegate(typeof(Action<T, object>));
    }

    internal static void EmitPropertySetter(PropertyInfo property, ILGenerator generator)
    {
        // GetSetMethod(true) includes non-public setters.
        MethodInfo setMethod = property.GetSetMethod(true);
        if (!setMethod.IsStatic)
        {
            ILGeneratorExtensions.EmitUnboxOrCast(generator, property.DeclaringType);
        }

        // The value is converted to the property type before the setter call, with the target, if
        // any, already beneath it.
        generator.Emit(OpCodes.Ldarg_1);
        ILGeneratorExtensions.EmitUnboxAnyOrCast(generator, property.PropertyType);
        ILGeneratorExtensions.EmitMethodCall(generator, setMethod);
        ILGeneratorExtensions.EmitReturn(generator);
    }
}
