using System.Xml.Linq;

/// <summary>
/// Wraps an XProcessingInstruction: its target is the name and its data the value.
/// </summary>
internal sealed class ProcessingInstructionNode : XmlElementSource
{
    public ProcessingInstructionNode(XProcessingInstruction instruction)
        : base(instruction)
    {
    }

    private XProcessingInstruction GetInstruction()
    {
        return (XProcessingInstruction)GetRawValue();
    }

    public override string GetName()
    {
        return GetInstruction().Target;
    }

    public override string Value
    {
        get => GetInstruction().Data;
        set => GetInstruction().Data = value;
    }
}
