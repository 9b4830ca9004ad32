/*
 * Abstract base pairing a settable ShortName with a FullDescription that each subclass computes.
 */
namespace DorveTo.Core.Common.Domain.RecentPath
{
    public abstract class RecentPath
    {
        public string ShortName { get; set; }

        public abstract string FullDescription { get; }
    }
}
