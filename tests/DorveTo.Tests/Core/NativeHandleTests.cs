using System;
using System.Collections.Generic;
using Xunit;

namespace DorveTo.Tests.Core
{
    /// <summary>The rendering contexts are registered by their native handle; the handle value carries that rule.</summary>
    public class NativeHandleTests
    {
        [Fact]
        public void HandlesWithOnePointerAreOneKeyAndZeroIsTheEmptyHandle()
        {
            var registry = new Dictionary<NativeHandle4, string> { [new NativeHandle4(new IntPtr(42))] = "context" };

            Assert.True(registry.ContainsKey(new NativeHandle4(new IntPtr(42))));
            Assert.False(registry.ContainsKey(new NativeHandle4(new IntPtr(43))));
            Assert.True(new NativeHandle4(new IntPtr(42)) == new NativeHandle4(new IntPtr(42)));
            Assert.True(default(NativeHandle4) == NativeHandle4.Zero);
            Assert.Equal(new IntPtr(42), (IntPtr)new NativeHandle4(new IntPtr(42)));
        }
    }
}
