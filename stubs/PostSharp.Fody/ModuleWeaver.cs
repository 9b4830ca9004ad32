// Stand-in for PostSharp's weaving of [NotifyPropertyChanged] (PostSharp.Patterns.Model), which no
// registry serves. PropertyChanged.Fody does the weaving: it raises PropertyChanged from the setters
// of every class that implements INotifyPropertyChanged. A class that carries the aspect without
// implementing the interface is handed to it marked [AddINotifyPropertyChangedInterface], so that
// it gets the interface and the event that the aspect introduces; its subclasses come along.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;

public class ModuleWeaver : BaseModuleWeaver
{
    const string Aspect = "PostSharp.Patterns.Model.NotifyPropertyChangedAttribute";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "PropertyChanged";
    }

    public override void Execute()
    {
        var addInterface = ModuleDefinition.ImportReference(
                FindTypeDefinition("PropertyChanged.AddINotifyPropertyChangedInterfaceAttribute")
                        .Methods.First(m => m.IsConstructor && !m.HasParameters));
        foreach (var type in ModuleDefinition.GetTypes().Where(IsAspectRoot).ToList()) {
            type.CustomAttributes.Add(new CustomAttribute(addInterface));
        }
    }

    /// <summary>An instance class with the aspect, with no base that notifies or has the aspect.</summary>
    static bool IsAspectRoot(TypeDefinition type)
    {
        if (!type.IsClass || (type.IsAbstract && type.IsSealed) || !HasAspect(type)) {
            return false;
        }
        for (var t = type; t != null; t = t.BaseType?.Resolve()) {
            if ((t != type && HasAspect(t))
                    || t.Interfaces.Any(i => i.InterfaceType.FullName == "System.ComponentModel.INotifyPropertyChanged")) {
                return false;
            }
        }
        return true;
    }

    static bool HasAspect(TypeDefinition type) =>
            type.CustomAttributes.Any(a => a.AttributeType.FullName == Aspect);

    public override bool ShouldCleanReference => false;
}
