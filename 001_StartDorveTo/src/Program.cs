using System.Diagnostics;
using Microsoft.Win32.SafeHandles;

namespace StartDorveTo
{
    public class Program
    {
        private const string DorveToExeFileShortName = "DorveTo.exe";

        public static void Main(string[] args)
        {
            // Without the shell, the relative name resolves against the launcher's folder and the
            // current directory, not file associations.
            // The command line (project, state name, DEM, ortho) is handed on as given, each
            // argument quoted.
            ProcessStartInfo startInfo = new ProcessStartInfo(DorveToExeFileShortName)
                                         {UseShellExecute = false, CreateNoWindow = true,
                                          Arguments = string.Join(" ", System.Array.ConvertAll(args, argument => "\"" + argument + "\""))};
            // The launcher never waits on the started process and exits right after, and a missing
            // executable throws here.
            Process.Start(startInfo);
        }
    }
}
