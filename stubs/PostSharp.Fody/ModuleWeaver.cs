// Stand-in for PostSharp's weaving of [NotifyPropertyChanged] (PostSharp.Patterns.Model), which no
// registry serves. PropertyChanged.Fody does the weaving, after this weaver: it raises
// PropertyChanged from the setters of the classes that implement INotifyPropertyChanged. A class
// that carries the aspect without implementing the interface is marked for it
// [AddINotifyPropertyChangedInterface], so that it gets the interface and the event that the aspect
// introduces (its subclasses come along); the properties of a class that notifies by hand, with the
// aspect on neither it nor a base, are marked [DoNotNotify], as the aspect leaves them alone. The
// aspect never skips a setter: a setter that does more than store the value is marked
// [DoNotCheckEquality], so that it runs on every set, as it did, and raises each time; a property
// marked [IgnoreAutoChangeNotification] is marked [DoNotNotify]. What the aspect raises from other
// methods is woven after PropertyChanged.Fody, by PostSharpFieldWrites (FieldWrites.cs), and what it
// raises when a child object changes by PostSharpChildChanges (ChildChanges.cs).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class PostSharp : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "PropertyChanged";
    }

    public override void Execute()
    {
        var addInterface = Attribute("PropertyChanged.AddINotifyPropertyChangedInterfaceAttribute");
        var doNotNotify = Attribute("PropertyChanged.DoNotNotifyAttribute");
        var doNotCheckEquality = Attribute("PropertyChanged.DoNotCheckEqualityAttribute");
        foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass && !(t.IsAbstract && t.IsSealed)).ToList()) {
            var chain = Chain(type).ToList();
            var notifies = chain.Any(t => t.Interfaces.Any(i => i.InterfaceType.FullName == "System.ComponentModel.INotifyPropertyChanged"));
            if (!notifies && HasAspect(type) && !chain.Skip(1).Any(HasAspect)) {
                type.CustomAttributes.Add(new CustomAttribute(addInterface));
            }
            if (chain.Any(HasAspect)) {
                foreach (var property in type.Properties.Where(p => p.SetMethod?.HasBody == true && !StoresOnly(p.SetMethod.Body))) {
                    property.CustomAttributes.Add(new CustomAttribute(doNotCheckEquality));
                }
                foreach (var property in type.Properties.Where(IsIgnored)) {
                    property.CustomAttributes.Add(new CustomAttribute(doNotNotify));
                }
            } else if (notifies) {
                foreach (var property in type.Properties) {
                    property.CustomAttributes.Add(new CustomAttribute(doNotNotify));
                }
            }
        }
    }

    MethodReference Attribute(string name) =>
            ModuleDefinition.ImportReference(FindTypeDefinition(name).Methods.First(m => m.IsConstructor && !m.HasParameters));

    static bool StoresOnly(MethodBody setter) =>
            setter.Instructions.Count(i => i.OpCode == OpCodes.Stfld) == 1
            && setter.Instructions.All(i => i.OpCode == OpCodes.Nop || i.OpCode == OpCodes.Ldarg_0
                    || i.OpCode == OpCodes.Ldarg_1 || i.OpCode == OpCodes.Stfld || i.OpCode == OpCodes.Ret);

    internal static IEnumerable<TypeDefinition> Chain(TypeDefinition type)
    {
        for (var t = type; t != null; t = t.BaseType?.Resolve()) {
            yield return t;
        }
    }

    internal static bool HasAspect(TypeDefinition type) =>
            type.CustomAttributes.Any(a => a.AttributeType.FullName == "PostSharp.Patterns.Model.NotifyPropertyChangedAttribute");

    // A property that the aspect leaves alone.
    internal static bool IsIgnored(PropertyDefinition property) =>
            property.CustomAttributes.Any(a => a.AttributeType.FullName == "PostSharp.Patterns.Model.IgnoreAutoChangeNotificationAttribute");

    // The method that the woven setters of the type call to raise PropertyChanged (its own, or a base's that it can call).
    internal static MethodDefinition Invoker(TypeDefinition type) =>
            Chain(type).SelectMany(c => c.Methods.Where(m => (m.Name == "<>OnPropertyChanged" || m.Name == "OnPropertyChanged")
                    && !m.IsStatic && m.Parameters.Count == 1 && (c == type || !m.IsPrivate && !c.HasGenericParameters))).FirstOrDefault();

    // The constructor of the invoker's event arguments, where it takes them rather than the property's name.
    internal static MethodReference ArgumentsConstructor(ModuleDefinition module, MethodDefinition invoker) =>
            invoker.Parameters[0].ParameterType.FullName == "System.String" ? null : module.ImportReference(
                    invoker.Parameters[0].ParameterType.Resolve().Methods.First(m => m.IsConstructor && m.Parameters.Count == 1));

    public override bool ShouldCleanReference => false;
}
