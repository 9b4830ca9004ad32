// Stand-in for the native sign-in broker runtime (the operating system's account broker that MSAL
// can sign in through). No such broker is part of this build or reached from it, so it is never
// available and sign-in goes on without it.
internal static class NativeRuntime
{
    public static bool IsAvailable()
    {
        return false;
    }
}
