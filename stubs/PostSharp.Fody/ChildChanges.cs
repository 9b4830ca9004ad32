// Stand-in for the child-object part of PostSharp's [NotifyPropertyChanged] (PostSharp.Patterns.Model),
// which no registry serves: a property whose getter reads `_field.Prop` (or `Property.Prop` through an
// auto-property), directly or through the getters and methods of the class and its bases, where the
// field's type implements INotifyPropertyChanged, is raised when that child raises PropertyChanged
// for Prop (or for all properties, a null or empty name). Runs after PostSharpFieldWrites
// (FodyWeavers.xml): in a class with the aspect, each write of such a field (constructors, methods,
// lambdas) goes through a generated method that unsubscribes the old child and subscribes the new
// one; the handler raises, through the method that the woven setters call, each dependent property
// of the class and of its subclasses (a subclass's own only on an instance of it).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class PostSharpChildChanges : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();

    public override void Execute()
    {
        var types = ModuleDefinition.GetTypes().Where(t => t.IsClass && !t.IsValueType && PostSharp.Chain(t).Any(PostSharp.HasAspect)).ToList();
        // For each child field, the properties (of the class that declares it or of a subclass) that
        // read a property of the child, with the names of the child's properties they read.
        var dependents = new Dictionary<FieldDefinition, List<(TypeDefinition Owner, string Name, HashSet<string> Reads)>>();
        foreach (var type in types) {
            var chain = new HashSet<TypeDefinition>(PostSharp.Chain(type));
            foreach (var property in type.Properties.Where(p => p.GetMethod?.IsStatic == false && !p.HasParameters && !PostSharp.IsIgnored(p))) {
                foreach (var read in ChildReads(chain, property.GetMethod, new HashSet<MethodDefinition>()).GroupBy(r => r.Field)) {
                    if (!dependents.TryGetValue(read.Key, out var list)) {
                        dependents[read.Key] = list = new List<(TypeDefinition, string, HashSet<string>)>();
                    }
                    list.Add((type, property.Name, new HashSet<string>(read.Select(r => r.Name))));
                }
            }
        }
        var methods = ModuleDefinition.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody).ToList();
        foreach (var pair in dependents) {
            var field = pair.Key;
            var invoker = PostSharp.Invoker(field.DeclaringType);
            var raised = pair.Value.Where(d => d.Owner == field.DeclaringType || !d.Owner.HasGenericParameters).ToList();
            if (invoker == null || raised.Count == 0) {
                continue;
            }
            var assign = Subscribe(field, Handler(field, invoker, raised));
            foreach (var method in methods) {
                foreach (var write in method.Body.Instructions.Where(i => i.OpCode == OpCodes.Stfld && ((FieldReference)i.Operand).Resolve() == field)) {
                    write.OpCode = OpCodes.Call;
                    write.Operand = On(assign, ((FieldReference)write.Operand).DeclaringType);
                }
            }
        }
    }

    // The child fields of the chain that a method reads a property of, directly or through the
    // methods of the chain that it calls.
    IEnumerable<(FieldDefinition Field, string Name)> ChildReads(HashSet<TypeDefinition> chain, MethodDefinition method, HashSet<MethodDefinition> seen)
    {
        if (method?.HasBody != true || method.Module != ModuleDefinition || !seen.Add(method)) {
            yield break;
        }
        foreach (var instruction in method.Body.Instructions) {
            var child = Child(chain, instruction);
            if (child != null && instruction.Next?.OpCode.FlowControl == FlowControl.Call && instruction.Next.Operand is MethodReference getter && getter.HasThis && !getter.HasParameters && getter.Name.StartsWith("get_")) {
                yield return (child, getter.Name.Substring(4));
            } else if ((instruction.OpCode == OpCodes.Call || instruction.OpCode == OpCodes.Callvirt) && instruction.Operand is MethodReference called
                    && chain.Contains(called.DeclaringType.Resolve())) {
                foreach (var read in ChildReads(chain, called.Resolve(), seen)) {
                    yield return read;
                }
            }
        }
    }

    // The field of the chain, of a type that notifies, that an instruction loads: `ldfld` or the call
    // of a getter that only returns the field (an auto-property).
    FieldDefinition Child(HashSet<TypeDefinition> chain, Instruction instruction)
    {
        if ((instruction.OpCode == OpCodes.Call || instruction.OpCode == OpCodes.Callvirt) && instruction.Operand is MethodReference called
                && called.Name.StartsWith("get_") && !called.HasParameters && called.Resolve() is MethodDefinition getter
                && getter.Module == ModuleDefinition && getter.Body?.Instructions is var body && body?.Count == 3
                && body[0].OpCode == OpCodes.Ldarg_0 && body[2].OpCode == OpCodes.Ret) {
            instruction = body[1];
        }
        var field = instruction.OpCode == OpCodes.Ldfld ? ((FieldReference)instruction.Operand).Resolve() : null;
        return field != null && chain.Contains(field.DeclaringType) && field.Module == ModuleDefinition && NotifierOf(field.FieldType) != null ? field : null;
    }

    // INotifyPropertyChanged, if the type implements it.
    static TypeDefinition NotifierOf(TypeReference type)
    {
        var definition = type.Resolve();
        if (definition == null || definition.IsValueType) {
            return null;
        }
        return definition.FullName == "System.ComponentModel.INotifyPropertyChanged" ? definition
                : definition.Interfaces.Select(i => NotifierOf(i.InterfaceType)).FirstOrDefault(n => n != null)
                        ?? (definition.BaseType == null ? null : NotifierOf(definition.BaseType));
    }

    // The handler of the child's PropertyChanged: each dependent whose child property is named (or
    // all, for a null or empty name) is raised on this object, a subclass's only on an instance of it.
    MethodDefinition Handler(FieldDefinition field, MethodDefinition invoker, List<(TypeDefinition Owner, string Name, HashSet<string> Reads)> raised)
    {
        var type = field.DeclaringType;
        var types = ModuleDefinition.TypeSystem;
        var handler = new MethodDefinition("<" + field.Name + ">PropertyChanged", MethodAttributes.Private | MethodAttributes.HideBySig, types.Void);
        var arguments = NotifierOf(field.FieldType).Events[0].EventType.Resolve().Methods.First(m => m.Name == "Invoke").Parameters[1].ParameterType;
        handler.Parameters.Add(new ParameterDefinition(types.Object));
        handler.Parameters.Add(new ParameterDefinition(ModuleDefinition.ImportReference(arguments)));
        var name = new VariableDefinition(types.String);
        handler.Body.Variables.Add(name);
        var il = handler.Body.GetILProcessor();
        var isNullOrEmpty = ModuleDefinition.ImportReference(types.String.Resolve().Methods.First(m => m.Name == "IsNullOrEmpty"));
        var equals = ModuleDefinition.ImportReference(types.String.Resolve().Methods.First(m => m.Name == "op_Equality"));
        var eventArguments = PostSharp.ArgumentsConstructor(ModuleDefinition, invoker);
        il.Emit(OpCodes.Ldarg_2);
        il.Emit(OpCodes.Callvirt, ModuleDefinition.ImportReference(arguments.Resolve().Methods.First(m => m.Name == "get_PropertyName")));
        il.Emit(OpCodes.Stloc, name);
        foreach (var (owner, property, reads) in raised) {
            var next = Instruction.Create(OpCodes.Nop);
            var raise = Instruction.Create(OpCodes.Ldarg_0);
            if (owner != type) {
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Isinst, owner);
                il.Emit(OpCodes.Brfalse, next);
            }
            il.Emit(OpCodes.Ldloc, name);
            il.Emit(OpCodes.Call, isNullOrEmpty);
            il.Emit(OpCodes.Brtrue, raise);
            foreach (var read in reads) {
                il.Emit(OpCodes.Ldloc, name);
                il.Emit(OpCodes.Ldstr, read);
                il.Emit(OpCodes.Call, equals);
                il.Emit(OpCodes.Brtrue, raise);
            }
            il.Emit(OpCodes.Br, next);
            il.Append(raise);
            il.Emit(OpCodes.Ldstr, property);
            if (eventArguments != null) {
                il.Emit(OpCodes.Newobj, eventArguments);
            }
            il.Emit(OpCodes.Callvirt, invoker.DeclaringType == type ? On(invoker, Self(type)) : ModuleDefinition.ImportReference(invoker));
            il.Append(next);
        }
        il.Emit(OpCodes.Ret);
        handler.Body.OptimizeMacros();
        type.Methods.Add(handler);
        return handler;
    }

    // The method that every write of the field calls: the old child loses the handler, the new one gets it.
    MethodDefinition Subscribe(FieldDefinition field, MethodDefinition handler)
    {
        var type = field.DeclaringType;
        var assign = new MethodDefinition("<" + field.Name + ">Assign", MethodAttributes.HideBySig
                | (MethodAttributes)(field.Attributes & FieldAttributes.FieldAccessMask), ModuleDefinition.TypeSystem.Void);
        assign.Parameters.Add(new ParameterDefinition(field.FieldType));
        var own = type.HasGenericParameters ? new FieldReference(field.Name, field.FieldType, Self(type)) : (FieldReference)field;
        var notifier = NotifierOf(field.FieldType);
        var il = assign.Body.GetILProcessor();
        void Handle(string accessor)
        {
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldftn, On(handler, Self(type)));
            il.Emit(OpCodes.Newobj, ModuleDefinition.ImportReference(notifier.Events[0].EventType.Resolve().Methods.First(m => m.IsConstructor)));
            il.Emit(OpCodes.Callvirt, ModuleDefinition.ImportReference(notifier.Methods.First(m => m.Name == accessor)));
        }
        var store = Instruction.Create(OpCodes.Ldarg_0);
        var done = Instruction.Create(OpCodes.Ret);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, own);
        il.Emit(OpCodes.Brfalse, store);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Ldfld, own);
        Handle("remove_PropertyChanged");
        il.Append(store);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Stfld, own);
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Brfalse, done);
        il.Emit(OpCodes.Ldarg_1);
        Handle("add_PropertyChanged");
        il.Append(done);
        assign.Body.OptimizeMacros();
        type.Methods.Add(assign);
        // The generated method writes the field outside the constructors.
        field.IsInitOnly = false;
        return assign;
    }

    static TypeReference Self(TypeDefinition type) =>
            type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : (TypeReference)type;

    static MethodReference On(MethodDefinition method, TypeReference declaringType)
    {
        if (!(declaringType is GenericInstanceType)) {
            return method;
        }
        var reference = new MethodReference(method.Name, method.ReturnType, declaringType) { HasThis = method.HasThis };
        foreach (var parameter in method.Parameters) {
            reference.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
        }
        return reference;
    }

    public override bool ShouldCleanReference => false;
}
