/*
 * Resolves native function addresses by looking names up in up to three libraries, each opened
 * globally when an instance is created. The API flags passed with each lookup decide which library
 * is searched, and a library that failed to open is skipped. Disposal closes whichever handles
 * opened, then hands cleanup to the base class.
 */
using System;

internal class NativeResolver : ResolverBase {
  private IntPtr primaryLibrary = NativeLibrary3.dlopen(StringResolver.ResolveString(-1973078245), ResolveMode.Global);
  private IntPtr secondaryLibrary = NativeLibrary3.dlopen(StringResolver.ResolveString(-1973078218), ResolveMode.Global);
  private IntPtr fallbackLibrary = NativeLibrary3.dlopen(StringResolver.ResolveString(-1973081914), ResolveMode.Global);

  public NativeResolver(AssemblyInfo info, EglSurface surface, IBinding binding, int width, int height, CommandOptions options) : base(info, surface, binding, width, height, options) {
  }

  public NativeResolver(NativeHandle4 handle, EglSurface surface, IBinding binding, int width, int height, CommandOptions options) : base(handle, surface, binding, width, height, options) {
  }

  public override void Reset() {
    var __Stopwatch____Starter___ = global::System.Diagnostics.Stopwatch.StartNew();
    new GlApi().Execute();
    new HandleCheck().Execute();
    new CallSource().Execute();
    new StepSource().Execute();
    new ExportCheck().Execute();
  }

  /// <summary>
  /// Flags are checked in a fixed priority: a GLES2 or GLES3 bit goes to the secondary library,
  /// otherwise a GLES bit goes to the primary, otherwise an OpenGL bit goes to the fallback. For
  /// example, flags GLES plus OpenGL with no primary library fall through to the fallback. Zero
  /// means no library matched.
  /// </summary>
  protected override IntPtr ResolveAddress(IntPtr name, ResolveFlags flags) {
    if ((flags & (ResolveFlags.OpenGLES2 | ResolveFlags.OpenGLES3)) != 0 && this.secondaryLibrary != IntPtr.Zero) {
      return NativeLibrary3.dlsym(this.secondaryLibrary, name);
    }
    if ((flags & ResolveFlags.OpenGLES) != 0 && this.primaryLibrary != IntPtr.Zero) {
      return NativeLibrary3.dlsym(this.primaryLibrary, name);
    }
    if ((flags & ResolveFlags.OpenGL) != 0 && this.fallbackLibrary != IntPtr.Zero) {
      return NativeLibrary3.dlsym(this.fallbackLibrary, name);
    }
    return System.IntPtr.Zero;
  }

  protected override void Dispose2(bool preconditionSucceeded) {
    if (primaryLibrary != IntPtr.Zero) { NativeLibrary3.dlclose(primaryLibrary); }
    if (secondaryLibrary != IntPtr.Zero) { NativeLibrary3.dlclose(secondaryLibrary); }
    if (fallbackLibrary != IntPtr.Zero) { NativeLibrary3.dlclose(fallbackLibrary); }
    // Handles are zeroed after closing so that a repeated dispose does not close them again.
    System.IntPtr handle = System.IntPtr.Zero;
    this.secondaryLibrary = handle;
    System.IntPtr handle_ = System.IntPtr.Zero;
    this.primaryLibrary = handle_;
    System.IntPtr handle__ = System.IntPtr.Zero;
    this.fallbackLibrary = handle__;
    base.Dispose2(preconditionSucceeded);
  }
}
