using System;
using System.IO;
using System.Threading;
using Xunit;

namespace DorveTo.Tests.Start
{
    /// <summary>
    /// Job 3 (open a project from the command line) as a user starts it: the launcher hands its
    /// command line on to DorveTo.exe, one argument each, spaces kept.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class LauncherArgumentsTests
    {
        [Fact]
        public void LauncherHandsItsArgumentsOnToDorveTo()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string marker = Path.Combine(folder, "arguments");
            // On Linux the executable beside the launcher is a script that writes its arguments.
            string exe = Path.Combine(folder, "DorveTo.exe");
            File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + marker + ".tmp'\nmv '" + marker + ".tmp' '" + marker + "'\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string before = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                StartDorveTo.Program.Main(new[] { "/data/my site.dvt", "State 2" });
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }
            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal(new[] { "/data/my site.dvt", "State 2" }, File.ReadAllLines(marker));
        }
    }
}
