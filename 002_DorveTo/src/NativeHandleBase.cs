/*
 * A safe handle that owns two resources: the native handle, and an optional co-task memory buffer
 * set through SetCoTaskMemPointer. Subclasses free the handle in ReleaseNativeHandle, and the
 * buffer is freed with FreeCoTaskMem.
 */
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

internal abstract class NativeHandleBase : SafeHandleZeroOrMinusOneIsInvalid
{
	private System.IntPtr coTaskMemPointer;

	protected NativeHandleBase()
		: base(true)
	{
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	protected abstract bool ReleaseNativeHandle();

	/// <summary>
	/// The handle counts as invalid only when both pointers are zero, so release still runs when
	/// only the buffer is set.
	/// </summary>
	public override bool IsInvalid
	{
		get
		{
			if (!(base.handle == System.IntPtr.Zero))
			{
				return false;
			}
			return coTaskMemPointer == System.IntPtr.Zero;
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal System.IntPtr GetCoTaskMemPointer()
	{
		return coTaskMemPointer;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal void SetCoTaskMemPointer(System.IntPtr pValueBuffer)
	{
		coTaskMemPointer = pValueBuffer;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	protected virtual bool ReleaseCoTaskMemory()
	{
		System.Runtime.InteropServices.Marshal.FreeCoTaskMem(coTaskMemPointer);
		return true;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	protected sealed override bool ReleaseHandle()
	{
		// Starts false and becomes true only if ReleaseNativeHandle runs and succeeds; ANDing in
		// the memory release means a buffer alone, freed with no handle, still reports false.
		bool flag = false;
		if (base.handle != System.IntPtr.Zero)
		{
			flag = ReleaseNativeHandle();
		}
		if (coTaskMemPointer != System.IntPtr.Zero)
		{
			flag &= ReleaseCoTaskMemory();
		}
		return flag;
	}
}
