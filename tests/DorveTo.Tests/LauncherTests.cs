using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Xunit;

namespace DorveTo.Tests
{
    /// <summary>The launcher's job: it starts DorveTo.exe from beside it, and throws when there is none.</summary>
    [Collection("CurrentDirectory")]
    public class LauncherTests
    {
        private static void InFolder(string folder, Action action)
        {
            string before = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                action();
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }
        }

        [Fact]
        public void MainThrowsWhenDorveToExeIsNotBesideIt()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            InFolder(folder, () => Assert.ThrowsAny<Win32Exception>(() => StartDorveTo.Program.Main(new string[0])));
        }

        [Fact]
        public void MainStartsDorveToExeBesideIt()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string marker = Path.Combine(folder, "started");
            // On Linux the executable beside the launcher is a script that leaves a mark when it runs.
            string exe = Path.Combine(folder, "DorveTo.exe");
            File.WriteAllText(exe, "#!/bin/sh\ntouch '" + marker + "'\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            InFolder(folder, () => StartDorveTo.Program.Main(new string[0]));
            for (int i = 0; i < 100 && !File.Exists(marker); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(File.Exists(marker));
        }
    }
}
