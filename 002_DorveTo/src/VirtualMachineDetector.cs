using System.Management;
using System.Threading.Tasks;

internal sealed class VirtualMachineDetector : IUserProvider
{
    private readonly ILogSink2 _sink;

    public VirtualMachineDetector(ILogSink2 sink)
    {
        Initialize(sink);
    }

    Task<HeldValue> IUserProvider.GetAsync()
    {
        return (Task<HeldValue>)Invoke(",9e9A-RM2.", new object[] { this });
    }

    private static string NormalizeText(string text)
    {
        return (string)Invoke(",9e;6-RMP8", new object[] { text });
    }

    private static string FormatBytes(byte[] bytes)
    {
        return (string)Invoke(",9e9l-RMM7", new object[] { bytes });
    }

    private static ManagementObjectCollection QueryClass(string className)
    {
        return (ManagementObjectCollection)Invoke(",9e:+-RMS9", new object[] { className });
    }

    private static void WriteDiagnostic(string text)
    {
        Execute(",9e:E-RMG5", new object[] { text });
    }

    private string ReadValue(string name, ManagementObjectCollection objects, string property, bool lowerCase)
    {
        return (string)Invoke(",9e;f-RMe?", new object[] { this, name, objects, property, lowerCase });
    }

    private string ReadValue(string className, string property)
    {
        return (string)Invoke(",9e:)-RMkA", new object[] { this, className, property });
    }

    private string ReadValue(ManagementObject managementObject, string property)
    {
        return (string)Invoke(",9e;H-RM\\<", new object[] { this, managementObject, property });
    }

    private string ReadValue(string first, string second, string third)
    {
        return (string)Invoke(",9e:`-RMY;", new object[] { this, first, second, third });
    }

    private ManagementObject GetFirst(ManagementObjectCollection objects)
    {
        return (ManagementObject)Invoke(",9e<.-RN(G", new object[] { this, objects });
    }

    private HeldValue DetectCore()
    {
        return (HeldValue)Invoke(",9e;4-RN\"E", new object[] { this });
    }

    private VirtualizationVendor? SelectVendor(VirtualizationVendor? first, VirtualizationVendor? second, VirtualizationVendor? third)
    {
        return (VirtualizationVendor?)Invoke(",9e;m-RO0d", new object[] { this, first, second, third });
    }

    private static string ComposeValue(string first, string second, string third, string fourth, string fifth, string sixth)
    {
        return (string)Invoke(",9e:%-RM5-", new object[] { first, second, third, fourth, fifth, sixth });
    }

    private static (VirtualizationVendor?, double) DetectByTiming()
    {
        return ((VirtualizationVendor?, double))Invoke(",9e:J-RMM5", null);
    }

    private string ReadIdentity(out string identity)
    {
        var arguments = new object[] { this, null };
        try
        {
            return (string)Invoke("", arguments);
        }
        finally
        {
            identity = (string)arguments[1];
        }
    }

    private string ReadSummary()
    {
        return (string)Invoke(",9e;W-RMe=", new object[] { this });
    }

    private string ReadVendorFromSystem(out VirtualizationVendor? vendor)
    {
        var arguments = new object[] { this, null };
        try
        {
            return (string)Invoke("", arguments);
        }
        finally
        {
            vendor = (VirtualizationVendor?)arguments[1];
        }
    }

    private string ReadVendorFromBoard(out VirtualizationVendor? vendor)
    {
        var arguments = new object[] { this, null };
        try
        {
            return (string)Invoke("", arguments);
        }
        finally
        {
            vendor = (VirtualizationVendor?)arguments[1];
        }
    }

    private VirtualizationVendor? FindVendor(ManagementObjectCollection objects)
    {
        return (VirtualizationVendor?)Invoke(",9e;^-RN(E", new object[] { this, objects });
    }

    private string ReadProcessorText()
    {
        return (string)Invoke(",9e<$-RMk?", new object[] { this });
    }

    private string ReadDeviceText()
    {
        return (string)Invoke(",9e:J-RM\\:", new object[] { this });
    }

    private HeldValue DetectFromQueries()
    {
        return (HeldValue)Invoke(",9e:;-RP`=", new object[] { this });
    }

    private HeldValue DetectFromFallback()
    {
        return (HeldValue)Invoke(",9e93-RNj[", new object[] { this });
    }

    private void Initialize(ILogSink2 sink)
    {
        Execute(",9e;)-RM,,", new object[] { this, sink });
    }

    private static object Invoke(string key, object[] arguments)
    {
        return ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), key, arguments);
    }

    private static void Execute(string key, object[] arguments)
    {
        ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), key, arguments);
    }

    private enum VirtualizationVendor
    {
        HyperV = 0,
        QEmul = 1,
        VirtualBox = 2,
        VirtualPC = 3,
        VMware = 4,
    }
}
