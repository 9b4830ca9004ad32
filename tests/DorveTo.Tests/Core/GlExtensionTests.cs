using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DorveTo.Tests.Core
{
    /// <summary>The GL extension set that WglInterop caches and LoadProcAddresses clears, both under its lock.</summary>
    public class GlExtensionTests
    {
        [Fact]
        public void AnExtensionIsFoundWhileAnotherThreadRefillsTheSet()
        {
            var extensions = (Dictionary<string, bool>)typeof(WglInterop).GetField("extensions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object syncRoot = typeof(WglInterop).GetField("syncRoot", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (syncRoot)
                extensions["GL_test"] = true;
            var done = false;
            var refilling = new ManualResetEventSlim();
            // As LoadProcAddresses clears the set and the next query fills it again, under the lock.
            Task refill = Task.Run(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    lock (syncRoot)
                    {
                        extensions.Clear();
                        extensions.Add("GL_test", true);
                    }
                    refilling.Set();
                }
            });
            var missed = 0;
            try
            {
                refilling.Wait();
                for (var i = 0; i < 1000000; i++)
                    if (!WglInterop.SupportsExtension(IntPtr.Zero, "GL_test"))
                        missed++;
            }
            finally
            {
                Volatile.Write(ref done, true);
                refill.Wait();
                lock (syncRoot)
                    extensions.Clear();
            }

            Assert.Equal(0, missed);
        }
    }
}
