/// <summary>
/// Cdecl bindings to libkms. MapBuffer calls kms_bo_map, returning an int and writing the mapped
/// address to its out parameter; UnmapBuffer calls kms_bo_unmap.
/// </summary>
internal sealed class KmsNative {
    [System.Runtime.InteropServices.DllImport("libkms", EntryPoint = "kms_bo_map", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int MapBuffer(nint buffer, out nint address);

    [System.Runtime.InteropServices.DllImport("libkms", EntryPoint = "kms_bo_unmap", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int UnmapBuffer(nint buffer);
}
