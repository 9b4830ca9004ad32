using System;

/// <summary>
/// Raises a one-shot flag for the length of a using block: the flag is set on Enter (throwing if it
/// is already set) and cleared when the scope is disposed, even if the block throws.
/// </summary>
internal static class IDisposableScope
{
    public static IDisposable Enter(OneShotFlag flag)
    {
        flag.Value = true;
        return new FlagScope(flag);
    }

    private sealed class FlagScope : IDisposable
    {
        private OneShotFlag flag;

        public FlagScope(OneShotFlag flag)
        {
            this.flag = flag;
        }

        public void Dispose()
        {
            if (flag != null)
            {
                flag.Value = false;
                flag = null;
            }
        }
    }
}
