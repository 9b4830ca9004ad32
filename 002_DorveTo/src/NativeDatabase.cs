/*
 * Wraps a native device and a context created on it. The constructor opens the device through a
 * chain of fallbacks, builds a zero-terminated attribute list for the context, and registers the
 * context handle in a static map. That map lets the native current context be traced back to its
 * wrapper. All map access and current-context switching happen under the one static lock. Most
 * instance methods throw once the object is disposed, and disposal tears things down in reverse
 * order of setup.
 */
using System;
using System.Collections.Generic;

internal sealed partial class NativeDatabase : IDisposable
{
	private bool disposed;
	private bool sessionActive;
	private bool locked;
	private NativeHandle4 handle;
	private bool created;
	private string path;
	private static object syncRoot;
	/// <summary>
	/// Maps each registered context handle to its wrapper. GetCurrent resolves a native current
	/// context through this map, so a context not created by this class yields null.
	/// </summary>
	private static Dictionary<NativeHandle4, NativeDatabase> instances;
	private IntPtr device;

	static NativeDatabase()
	{
		syncRoot = new object();
		instances = new Dictionary<NativeHandle4, NativeDatabase>();
		// The load result is ignored here; Initialize calls EnsureLoaded again and throws if it
		// failed.
		NativeLibrary.EnsureLoaded();
	}

	public NativeDatabase(string name, int frequency, int refresh, bool sync, bool enableExtension)
	{
		Initialize(name, frequency, refresh, sync, enableExtension, OpenFlags.Default);
	}

	public NativeDatabase(string name, int frequency, int refresh, bool sync, bool enableExtension, OpenFlags flags)
	{
		Initialize(name, frequency, refresh, sync, enableExtension, flags);
	}

	/// <summary>
	/// Opens the device, creates the context and registers it. The instance is added to the map,
	/// and created is set, only after every step has succeeded.
	/// </summary>
	private void Initialize(string name, int frequency, int refresh, bool sync, bool enableExtension, OpenFlags flags)
	{
		if (!NativeLibrary.EnsureLoaded())
		{
			throw new DllNotFoundException(StringResolver.ResolveString(-1973200575));
		}

		if (NativeLibrary.GetMode() == LoaderMode.Extended && NativeLibrary.GetNames().Count == 0)
		{
			throw new NotSupportedException(StringResolver.ResolveString(-1973199975));
		}

		if (created)
		{
			throw new NotSupportedException(StringResolver.ResolveString(-1973200061));
		}

		if (frequency < 0)
		{
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973200013), frequency, StringResolver.ResolveString(-1973200122));
		}

		if (refresh < 0)
		{
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973200091), refresh, StringResolver.ResolveString(-1973200122));
		}

		// Device fallback order: the given name, then null passed to OpenDevice, then the
		// library's default name. If all fail, it throws with "name" or a placeholder text.
		if (!string.IsNullOrEmpty(name))
		{
			path = name;
			device = NativeApi3.OpenDevice(name);
		}

		if (device == IntPtr.Zero)
		{
			path = StringResolver.ResolveString(-1973200088);
			device = NativeApi3.OpenDevice(null);
		}

		if (device == IntPtr.Zero)
		{
			path = GetDefaultPath();
			device = NativeApi3.OpenDevice(GetDefaultPath());
		}

		if (device == IntPtr.Zero)
		{
			path = StringResolver.ResolveString(-1973200636);
			throw new DeviceOpenException(string.Format(StringResolver.ResolveString(-1973199672), string.IsNullOrEmpty(name) ? StringResolver.ResolveString(-1973381080) : name));
		}

		ReleaseNative();

		// Flat list of key/value pairs that ends with a single 0. For example, frequency 44100,
		// refresh 0, sync false and no extension give [4103, 44100, 4105, 0, 0].
		List<int> attributes = new List<int>();

		if (frequency != 0)
		{
			attributes.Add(4103);
			attributes.Add(frequency);
		}

		if (refresh != 0)
		{
			attributes.Add(4104);
			attributes.Add(refresh);
		}

		attributes.Add(4105);
		attributes.Add(sync ? 1 : 0);

		if (enableExtension && NativeApi3.IsExtensionPresent(device, StringResolver.ResolveString(-1973199718)))
		{
			int sends;

			// Casting to uint makes the check accept flag values 1 through 4 only. Value 0 wraps
			// to a huge number and value 5 gives 4, so both fall back to querying the device, with
			// 1 as the default.
			if (flags != OpenFlags.Default && (uint)((int)flags - 1) <= 3u)
			{
				sends = (int)flags;
			}
			else
			{
				NativeApi3.GetInteger(device, ConfigOption.MaxAuxiliarySends, 1, out sends);
			}

			attributes.Add(131075);
			attributes.Add(sends);
		}

		attributes.Add(0);

		handle = NativeApi3.CreateContext(device, attributes.ToArray());

		if (handle == NativeHandle4.Zero)
		{
			// Closes the device before throwing, so a failed context creation does not leave it
			// open.
			NativeApi3.CloseDevice(device);
			throw new InvalidContextException(StringResolver.ResolveString(-1973199704));
		}

		ReleaseNative();

		// The context is made current here only when the library reports at least one name.
		if (NativeLibrary.GetNames().Count > 0)
		{
			CheckError();
		}

		ReleaseNative();

		// Replaces whichever fallback path was used with the specifier that the opened device
		// reports.
		path = NativeApi3.GetString(device, PathKind.DeviceSpecifier);

		lock (syncRoot)
		{
			instances.Add(handle, this);
			created = true;
		}
	}

	/// <summary>
	/// Passing null clears the current context. On failure, the error is read with the context
	/// handle cast to IntPtr, and the wrapper's ToString goes into the message.
	/// </summary>
	private static void MakeCurrent(NativeDatabase context)
	{
		lock (syncRoot)
		{
			if (!NativeApi3.MakeContextCurrent(context != null ? context.handle : NativeHandle4.Zero))
			{
				string format = StringResolver.ResolveString(-1973199748);
				ApiErrorCode error = NativeApi3.GetError(context != null ? (IntPtr)context.handle : IntPtr.Zero);
				string description = context != null ? context.ToString() : StringResolver.ResolveString(-1973418720);

				throw new InvalidContextException(string.Format(format, error.ToString(), description));
			}
		}
	}

	internal bool IsCurrent()
	{
		lock (syncRoot)
		{
			// Returns early when nothing is registered, which avoids a native query.
			if (instances.Count == 0)
			{
				return false;
			}

			return GetCurrent() == this;
		}
	}

	internal void SetCurrent(bool current)
	{
		if (current)
		{
			MakeCurrent(this);
			return;
		}

		MakeCurrent(null);
	}

	public void ReleaseNative()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		new ErrorCheckScope(device).Dispose();
	}

	public ApiErrorCode GetLastError()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		return NativeApi3.GetError(device);
	}

	/// <summary>
	/// Despite its name, this only makes this context current, and throws InvalidContextException
	/// if that fails.
	/// </summary>
	public void CheckError()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		MakeCurrent(this);
	}

	public bool IsSessionActive()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		return sessionActive;
	}

	public bool IsLocked()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		return locked;
	}

	public void BeginSession()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		// sessionActive mirrors only the calls made through this wrapper; it is not read back from
		// the native side.
		NativeApi3.ProcessContext(handle);
		sessionActive = true;
	}

	public void EndSession()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		NativeApi3.SuspendContext(handle);
		sessionActive = false;
	}

	public bool SupportsFeature(string feature)
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		return NativeApi3.IsExtensionPresent(device, feature);
	}

	public string GetPath()
	{
		if (disposed)
		{
			throw new ObjectDisposedException(GetType().FullName);
		}

		return path;
	}

	public static NativeDatabase GetCurrent()
	{
		lock (syncRoot)
		{
			if (instances.Count == 0)
			{
				return null;
			}

			NativeDatabase current;
			instances.TryGetValue(NativeApi3.GetCurrentContext(), out current);
			return current;
		}
	}

	public static IList<string> GetAvailableNames()
	{
		return NativeLibrary.GetNames();
	}

	public static string GetDefaultPath()
	{
		return NativeLibrary.GetDefaultName();
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// The disposed flag makes repeat calls no-ops. The context is released as current first,
	/// because it is destroyed afterwards.
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (!disposed)
		{
			if (IsCurrent())
			{
				SetCurrent(false);
			}

			if (handle != NativeHandle4.Zero)
			{
				// Removal happens under syncRoot, like registration, and before the native
				// context is destroyed.
				lock (syncRoot)
				{
					instances.Remove(handle);
				}
				NativeApi3.DestroyContext(handle);
			}

			if (device != IntPtr.Zero)
			{
				NativeApi3.CloseDevice(device);
			}

			disposed = true;
		}
	}

	/// <summary>
	/// Equality and hash use reference identity, so IsCurrent's == compares the exact instance
	/// found in the map.
	/// </summary>
	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		return base.Equals(obj);
	}

	public override string ToString()
	{
		return string.Format(StringResolver.ResolveString(-1973199847), path, handle, device);
	}
}
