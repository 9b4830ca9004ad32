using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Handles capturing samples from a native audio capture device.
/// </summary>
internal sealed class AudioCapture : IDisposable
{
    private IntPtr nativePtr;

    private readonly string name;

    private ChannelFormat format;

    private int channelCount;

    private bool isRunning;

    private bool isDisposed;

    static AudioCapture()
    {
        NativeLibrary.TryLoad();
    }

    public AudioCapture(string name, int channelCount, ChannelFormat format, int bufferSize)
    {
        if (!NativeLibrary.TryLoad())
            throw new DllNotFoundException(StringResolver.ResolveString(-1973200575));

        if (channelCount <= 0)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973200548));
        if (bufferSize <= 0)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973200541));

        this.name = name;

        // Attempt to open the device using the passed in name
        nativePtr = NativeApi3.CaptureOpenDevice(name, channelCount, format, bufferSize);

        // If the native pointer is null
        if (nativePtr == IntPtr.Zero)
        {
            // Open without a name
            this.name = StringResolver.ResolveString(-1973200522);
            nativePtr = NativeApi3.CaptureOpenDevice(null, channelCount, format, bufferSize);
        }

        // If the native pointer is still null
        if (nativePtr == IntPtr.Zero)
        {
            // Get the default device name
            this.name = NativeLibrary.GetDefaultDeviceName();

            // Open the device using the default device name
            nativePtr = NativeApi3.CaptureOpenDevice(NativeLibrary.GetDefaultDeviceName(), channelCount, format, bufferSize);
        }

        // All three attempts failed; the constructor throws, so a constructed instance always
        // holds a non-zero native pointer.
        if (nativePtr == IntPtr.Zero)
        {
            this.name = StringResolver.ResolveString(-1973200636);
            throw new DeviceOpenException(StringResolver.ResolveString(-1973200629));
        }

        // Store Properties
        CloseHandle();
        SetFormat(format);
        SetChannelCount(channelCount);
    }

    /// <summary>
    /// Retrieves the name of the device.
    /// </summary>
    /// <returns>Name of the device</returns>
    public string GetDeviceName() => name;

    /// <summary>
    /// Returns the names of the available devices.
    /// </summary>
    /// <returns>The device names</returns>
    public static IList<string> GetDeviceNames() => NativeLibrary.GetDeviceNames();

    /// <summary>
    /// Returns the name of the default device.
    /// </summary>
    /// <returns>The default device name</returns>
    public static string GetLastError() => NativeLibrary.GetDefaultDeviceName();

    /// <summary>
    /// Runs the error check for the device.
    /// </summary>
    public void CloseHandle()
    {
        new ErrorCheckScope(nativePtr).Dispose();
    }

    /// <summary>
    /// Returns the current error state of the device.
    /// </summary>
    /// <returns>The error code</returns>
    public ApiErrorCode GetState()
    {
        return NativeApi3.GetError(nativePtr);
    }

    /// <summary>
    /// Starts capturing.
    /// </summary>
    public void Start()
    {
        NativeApi3.CaptureStart(nativePtr);
        SetRunning(true);
    }

    /// <summary>
    /// Stops capturing.
    /// </summary>
    public void Stop()
    {
        NativeApi3.CaptureStop(nativePtr);
        SetRunning(false);
    }

    /// <summary>
    /// Returns the number of captured samples that are ready to be read.
    /// </summary>
    /// <returns>The number of available samples</returns>
    public int GetAvailableFrames()
    {
        NativeApi3.GetInteger(nativePtr, ConfigOption.CaptureSamples, 1, out int frames);
        return frames;
    }

    /// <summary>
    /// Reads captured samples into the given native buffer.
    /// </summary>
    /// <param name="buffer">Pointer to the buffer</param>
    /// <param name="sampleCount">The number of samples to read</param>
    public void ReadBuffer(IntPtr buffer, int sampleCount)
    {
        NativeApi3.CaptureSamples(nativePtr, buffer, sampleCount);
    }

    /// <summary>
    /// Reads captured samples into the given array.
    /// </summary>
    /// <param name="buffer">The array receiving the samples</param>
    /// <param name="sampleCount">The number of samples to read</param>
    public void ReadSamples<TBuffer>(TBuffer[] buffer, int sampleCount) where TBuffer : struct
    {
        if (buffer == null)
            throw new ArgumentNullException(StringResolver.ResolveString(-1973200152));

        // Capacity in bytes is native element size times array length. With Stereo16 at 4 bytes
        // per sample, a 100-element short array (200 bytes) allows at most 50 samples.
        int bufferSize = BlittableCache<TBuffer>.GetNativeSize() * buffer.Length;
        // The check uses the format stored at construction, so it assumes the device delivers
        // samples in that format.
        if (sampleCount * GetSampleSize(GetFormat()) > bufferSize)
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973200129));

        // The array is pinned so the native call can write into it without the garbage collector
        // moving it; the finally block unpins it even if the read throws.
        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
        try
        {
            ReadBuffer(handle.AddrOfPinnedObject(), sampleCount);
        }
        finally
        {
            handle.Free();
        }
    }

    /// <summary>
    /// Returns the sample format of the device.
    /// </summary>
    /// <returns>The sample format</returns>
    public ChannelFormat GetFormat() => format;

    private void SetFormat(ChannelFormat value)
    {
        format = value;
    }

    public int GetChannelCount() => channelCount;

    private void SetChannelCount(int value)
    {
        channelCount = value;
    }

    /// <summary>
    /// Determines if the device is currently capturing.
    /// </summary>
    /// <returns>True while capturing</returns>
    public bool IsRunning() => isRunning;

    private void SetRunning(bool value)
    {
        isRunning = value;
    }

    /// <summary>
    /// Returns the size in bytes of one sample of the given format.
    /// </summary>
    private static int GetSampleSize(ChannelFormat format)
    {
        // Bytes per sample across all channels of the format. Unlisted formats fall back to 1
        // byte.
        switch (format)
        {
            case ChannelFormat.Mono8:
                return 1;
            case ChannelFormat.Mono16:
                return 2;
            case ChannelFormat.Stereo8:
                return 2;
            case ChannelFormat.Stereo16:
                return 4;
            case ChannelFormat.MonoFloat32Ext:
                return 4;
            case ChannelFormat.StereoFloat32Ext:
                return 8;
            case ChannelFormat.MonoDoubleExt:
                return 8;
            case ChannelFormat.StereoDoubleExt:
                return 16;
            case ChannelFormat.MultiQuad8Ext:
                return 4;
            case ChannelFormat.MultiQuad16Ext:
                return 8;
            case ChannelFormat.MultiQuad32Ext:
                return 16;
            case ChannelFormat.MultiRear8Ext:
                return 1;
            case ChannelFormat.MultiRear16Ext:
                return 2;
            case ChannelFormat.MultiRear32Ext:
                return 4;
            case ChannelFormat.Multi51Chn8Ext:
                return 6;
            case ChannelFormat.Multi51Chn16Ext:
                return 12;
            case ChannelFormat.Multi51Chn32Ext:
                return 24;
            case ChannelFormat.Multi61Chn8Ext:
                return 7;
            case ChannelFormat.Multi71Chn16Ext:
                return 16;
            case ChannelFormat.Multi71Chn32Ext:
                return 32;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Builds a message describing a failure to open the device.
    /// </summary>
    private string BuildErrorMessage(string deviceName, int channels, ChannelFormat sampleFormat, int bufferSize)
    {
        ApiErrorCode error = GetState();
        string errorText;
        if (error == ApiErrorCode.InvalidValue)
        {
            errorText = error.ToString() + StringResolver.ResolveString(-1973200319);
        }
        else if (error == ApiErrorCode.OutOfMemory)
        {
            errorText = error.ToString() + StringResolver.ResolveString(-1973200254);
        }
        else
        {
            errorText = error.ToString();
        }

        return StringResolver.ResolveString(-1973200259) + errorText
            + StringResolver.ResolveString(-1973199931) + deviceName
            + StringResolver.ResolveString(-1973199906) + channels.ToString()
            + StringResolver.ResolveString(-1973199883) + sampleFormat.ToString()
            + StringResolver.ResolveString(-1973199988) + bufferSize.ToString();
    }

    /// <summary>
    /// Releases all resources held for this device.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);

        // No finalizer is declared here, so this call only matters if one is added.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes resources held by this device instance.
    /// </summary>
    /// <param name="disposing">True if disposing</param>
    private void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            // A running device is stopped before its native handle is closed. isDisposed makes
            // repeated calls do nothing.
            if (nativePtr != IntPtr.Zero)
            {
                if (IsRunning())
                {
                    Stop();
                }

                NativeApi3.CaptureCloseDevice(nativePtr);
            }

            isDisposed = true;
        }
    }
}
