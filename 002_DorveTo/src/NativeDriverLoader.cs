using System;
using System.Runtime.InteropServices;

/// <summary>
/// Loads the driver and resolves its codes and entry points once; every call after construction
/// assumes IsReady returned true.
/// </summary>
[CLSCompliant(true)]
internal sealed class NativeDriverLoader
{
	public enum OperationResult
	{
		Default = 0,
		First = 1,
		Second = 2
	}

	private readonly bool isReady;

	private TransferCallback transfer;

	private StatusCallback status;

	private int primaryHandle;

	private int secondaryHandle;

	private int defaultCode;

	private int firstCode;

	private int secondCode;

	public NativeDriverLoader()
	{
		isReady = false;
		if (!NativeInterop.afow(StringResolver.ResolveString(-1973202532)))
		{
			return;
		}
		primaryHandle = NativeInterop.afoy(StringResolver.ResolveString(-1973202514));
		secondaryHandle = NativeInterop.afoy(StringResolver.ResolveString(-1973202504));
		defaultCode = NativeInterop.afoy(StringResolver.ResolveString(-1973202606));
		firstCode = NativeInterop.afoy(StringResolver.ResolveString(-1973202583));
		secondCode = NativeInterop.afoy(StringResolver.ResolveString(-1973202673));
		// Zero from the lookup means a missing export, so any one absent value leaves the loader
		// not ready.
		if (primaryHandle == 0 || (secondaryHandle == 0 || defaultCode == 0 || firstCode == 0 || secondCode == 0))
		{
			return;
		}
		try
		{
			// A failed delegate conversion is swallowed so construction never throws; only isReady
			// reports it.
			status = (StatusCallback)Marshal.GetDelegateForFunctionPointer(NativeInterop.afox(StringResolver.ResolveString(-1973202653)), typeof(StatusCallback));
			transfer = (TransferCallback)Marshal.GetDelegateForFunctionPointer(NativeInterop.afox(StringResolver.ResolveString(-1973202630)), typeof(TransferCallback));
		}
		catch (Exception)
		{
			return;
		}
		// Set last, so it is true only when the library, all five values and both delegates were
		// obtained.
		isReady = true;
	}

	public bool IsReady()
	{
		return isReady;
	}

	public int GetPrimaryHandle()
	{
		return NativeInterop.afot((NativeHandle)primaryHandle);
	}

	public int GetSecondaryHandle()
	{
		return NativeInterop.afot((NativeHandle)secondaryHandle);
	}

	[CLSCompliant(false)]
	public bool Transfer(int hWnd, ref uint LongIndex, OperationResult DataSize)
	{
		// Maps the managed enum onto the driver's own codes; any value other than First or Second
		// sends defaultCode.
		if (DataSize == OperationResult.First)
		{
			return transfer(hWnd, ref LongIndex, firstCode);
		}
		if (DataSize == OperationResult.Second)
		{
			return transfer(hWnd, ref LongIndex, secondCode);
		}
		return transfer(hWnd, ref LongIndex, defaultCode);
	}

	[CLSCompliant(true)]
	public bool Transfer(int hWnd, ref int LongIndex, OperationResult DataSize)
	{
		// Reinterprets the bits rather than checking range, so -1 travels as 4294967295 and comes
		// back as -1.
		uint longIndex = (uint)LongIndex;
		bool result = Transfer(hWnd, ref longIndex, DataSize);
		LongIndex = (int)longIndex;
		return result;
	}

	[CLSCompliant(false)]
	public OperationResult QueryStatus(ref uint LongIndex)
	{
		int num = status(LongIndex, IntPtr.Zero);
		// Second is tested before First, so if both codes were equal the result would be Second.
		if (num == secondCode)
		{
			return OperationResult.Second;
		}
		if (num == firstCode)
		{
			return OperationResult.First;
		}
		return OperationResult.Default;
	}

	[CLSCompliant(true)]
	public OperationResult QueryStatus(ref int LongIndex)
	{
		uint longIndex = (uint)LongIndex;
		return QueryStatus(ref longIndex);
	}

	private delegate bool TransferCallback(int hWnd, ref uint LongIndex, int DataSize);

	private delegate int StatusCallback(uint LongIndex, IntPtr lpwndpl);
}
