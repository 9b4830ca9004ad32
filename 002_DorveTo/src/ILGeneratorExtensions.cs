/*
 * Emits short IL sequences for dynamically built methods: box, unbox or castclass is chosen by
 * whether ReflectionExtensions.IsValueTypeKind reports a value type, and call or callvirt by
 * whether the method is virtual.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

static class ILGeneratorExtensions
{
    public static void EmitUnboxOrCast(this ILGenerator il, Type type)
    {
        // Argument 0 is loaded here, so callers must not push it first; Unbox leaves a pointer to
        // the boxed value rather than the value itself.
        il.Emit(OpCodes.Ldarg_0);

        if (ReflectionExtensions.IsValueTypeKind(type))
            il.Emit(OpCodes.Unbox, type);
        else
            il.Emit(OpCodes.Castclass, type);
    }

    public static void EmitLoadArgElement(this ILGenerator il, int variableIndex, int valueIndex)
    {
        il.Emit(OpCodes.Ldarg, variableIndex);
        il.Emit(OpCodes.Ldc_I4, valueIndex);
        // Ldelem_Ref reads the element as an object reference, so the argument must be an array of
        // references.
        il.Emit(OpCodes.Ldelem_Ref);
    }

    public static void EmitBoxOrCast(this ILGenerator il, Type type)
    {
        if (ReflectionExtensions.IsValueTypeKind(type))
            il.Emit(OpCodes.Box, type);
        else
            il.Emit(OpCodes.Castclass, type);
    }

    public static void EmitUnboxAnyOrCast(this ILGenerator il, Type type)
    {
        if (ReflectionExtensions.IsValueTypeKind(type))
            il.Emit(OpCodes.Unbox_Any, type);
        else
            il.Emit(OpCodes.Castclass, type);
    }

    public static void EmitMethodCall(this ILGenerator il, MethodInfo method)
    {
        if (method.IsFinal || !method.IsVirtual)
            il.Emit(OpCodes.Call, method);
        else
            il.Emit(OpCodes.Callvirt, method);
    }

    public static void EmitReturn(this ILGenerator il)
    {
        il.Emit(OpCodes.Ret);
    }
}
