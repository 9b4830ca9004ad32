// Stand-in for the rest of PostSharp's [NotifyPropertyChanged] (PostSharp.Patterns.Model), which no
// registry serves: the aspect raises the change of a property whenever a method of the class writes
// a field that the property's getter reads, directly or through the getters and methods of the
// class that it calls. PropertyChanged.Fody raises only from setters, so this weaver runs after it
// (FodyWeavers.xml): a method of a class with the aspect (its lambdas and async bodies too, not its
// constructors and getters) that writes such a field raises, as it returns, the change of each
// property that reads the field, on the object written, through the method that the woven setters
// call (the aspect raises as the outermost public method returns). A property that the method
// raises already (a woven setter) is not raised twice; properties marked
// [IgnoreAutoChangeNotification] are left alone, as the aspect leaves them.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class PostSharpFieldWrites : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning() => Enumerable.Empty<string>();

    public override void Execute()
    {
        foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass && !t.IsValueType && PostSharp.Chain(t).Any(PostSharp.HasAspect)).ToList()) {
            var invoker = PostSharp.Invoker(type);
            var readers = type.Properties
                    .Where(p => p.GetMethod?.IsStatic == false && !p.HasParameters && !PostSharp.IsIgnored(p))
                    .Select(p => (p.Name, Fields: FieldsRead(type, p.GetMethod, new HashSet<MethodDefinition>()))).Where(r => r.Fields.Count > 0).ToList();
            if (invoker == null || readers.Count == 0) {
                continue;
            }
            var getters = new HashSet<MethodDefinition>(type.Properties.Select(p => p.GetMethod));
            foreach (var method in Bodies(type).Where(m => m.HasBody && !m.IsConstructor && !getters.Contains(m) && m != invoker)) {
                Weave(method, type, invoker, readers);
            }
        }
    }

    // The fields of the type that a method reads, and those read by the methods of the type it calls.
    static HashSet<string> FieldsRead(TypeDefinition type, MethodDefinition method, HashSet<MethodDefinition> seen)
    {
        var fields = new HashSet<string>();
        if (method?.HasBody != true || !seen.Add(method)) {
            return fields;
        }
        foreach (var instruction in method.Body.Instructions) {
            if ((instruction.OpCode == OpCodes.Ldfld || instruction.OpCode == OpCodes.Ldflda) && instruction.Operand is FieldReference field
                    && field.DeclaringType.GetElementType() == type) {
                fields.Add(field.Name);
            } else if ((instruction.OpCode == OpCodes.Call || instruction.OpCode == OpCodes.Callvirt) && instruction.Operand is MethodReference called
                    && called.DeclaringType.GetElementType() == type) {
                fields.UnionWith(FieldsRead(type, called.Resolve(), seen));
            }
        }
        return fields;
    }

    // The methods of the type and of the types that the compiler made in it (lambdas, iterators, async bodies).
    static IEnumerable<MethodDefinition> Bodies(TypeDefinition type) =>
            type.Methods.Concat(type.NestedTypes.Where(n => n.Name.StartsWith("<")).SelectMany(Bodies)).ToList();

    void Weave(MethodDefinition method, TypeDefinition type, MethodDefinition invoker, List<(string Name, HashSet<string> Fields)> readers)
    {
        var raised = new HashSet<string>(method.Body.Instructions.Select(i => i.Operand is FieldReference f && f.DeclaringType.Name == "<>PropertyChangedEventArgs"
                ? f.Name : i.Operand as string).Where(name => name != null));
        var writes = method.Body.Instructions.Where(i => i.OpCode == OpCodes.Stfld && i.Operand is FieldReference f
                && f.DeclaringType.GetElementType() == type && !f.FieldType.ContainsGenericParameter)
                .Select(i => (Write: i, Names: readers.Where(r => r.Fields.Contains(((FieldReference)i.Operand).Name) && !raised.Contains(r.Name)).Select(r => r.Name).ToList()))
                .Where(w => w.Names.Count > 0).ToList();
        if (writes.Count == 0) {
            return;
        }
        // For each property to raise, the object whose field was written (null while none was).
        var written = new Dictionary<string, VariableDefinition>();
        method.Body.SimplifyMacros();
        var il = method.Body.GetILProcessor();
        foreach (var (write, names) in writes) {
            var field = (FieldReference)write.Operand;
            // The write keeps its place (branches may lead to it): the value waits in a local while
            // the object is noted for each property.
            var value = new VariableDefinition(field.FieldType);
            method.Body.Variables.Add(value);
            var code = new List<Instruction>();
            foreach (var name in names) {
                if (!written.TryGetValue(name, out var target)) {
                    method.Body.Variables.Add(written[name] = target = new VariableDefinition(field.DeclaringType));
                }
                code.Add(Instruction.Create(OpCodes.Dup));
                code.Add(Instruction.Create(OpCodes.Stloc, target));
            }
            code.Add(Instruction.Create(OpCodes.Ldloc, value));
            code.Add(Instruction.Create(OpCodes.Stfld, field));
            write.OpCode = OpCodes.Stloc;
            write.Operand = value;
            Insert(il, write, code);
        }
        // Before the method returns, each property whose field was written is raised on its object.
        var arguments = PostSharp.ArgumentsConstructor(ModuleDefinition, invoker);
        foreach (var exit in method.Body.Instructions.Where(i => i.OpCode == OpCodes.Ret).ToList()) {
            var code = new List<Instruction> { Instruction.Create(OpCodes.Ret) };
            foreach (var pair in written.Reverse()) {
                var target = pair.Value;
                var raise = new List<Instruction> { Instruction.Create(OpCodes.Ldloc, target), Instruction.Create(OpCodes.Brfalse, code[0]),
                        Instruction.Create(OpCodes.Ldloc, target), Instruction.Create(OpCodes.Ldstr, pair.Key) };
                if (arguments != null) {
                    raise.Add(Instruction.Create(OpCodes.Newobj, arguments));
                }
                raise.Add(Instruction.Create(OpCodes.Callvirt, invoker.DeclaringType == type && target.VariableType is GenericInstanceType instance
                        ? new MethodReference(invoker.Name, invoker.ReturnType, instance) { HasThis = true, Parameters = { new ParameterDefinition(invoker.Parameters[0].ParameterType) } }
                        : ModuleDefinition.ImportReference(invoker)));
                code.InsertRange(0, raise);
            }
            // The return keeps its place too (branches and leaves may lead to it).
            exit.OpCode = code[0].OpCode;
            exit.Operand = code[0].Operand;
            Insert(il, exit, code.Skip(1));
        }
        method.Body.InitLocals = true;
        method.Body.OptimizeMacros();
    }

    static void Insert(ILProcessor il, Instruction after, IEnumerable<Instruction> code)
    {
        foreach (var instruction in code) {
            il.InsertAfter(after, instruction);
            after = instruction;
        }
    }

    public override bool ShouldCleanReference => false;
}
