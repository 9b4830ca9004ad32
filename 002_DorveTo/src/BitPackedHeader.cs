/*
 * Reads packed bit fields out of a header struct, reports exceptions to Raygun with rate limiting,
 * releases BCrypt hash handles, registers DXF service mappings and fills keyed request parameters.
 * RaygunErrorReporter sends both errors and warnings through TryLogException, which keeps a
 * sliding window of recent report times and a cooldown deadline. It only falls back to
 * LogException, the single place that talks to the client. The RELEASE symbol defined here keeps
 * the two calls to the Conditional("RELEASE") TryLogException in the compiled code.
 */
#define RELEASE

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Mindscape.Raygun4Net;
using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Logging;

/// <summary>
/// Flags, Options, Modes and Nibbles each hold several sub-fields read through
/// Numeric.BitExtracter(value, start, width). On every byte the (start, width) pairs used cover
/// bits 0 to 7 without overlap; Flags, for example, splits as 3, 3, 1 and 1.
/// </summary>
internal struct BitPackedHeader
{
    public int FirstValue;

    public int SecondValue;

    public int ThirdValue;

    public ushort ShortValue;

    public byte Flags;

    public byte Options;

    public sbyte SignedValue;

    public byte ByteValue;

    public ushort Port;

    public short Delta;

    public byte Modes;

    public byte Mark;

    public byte Nibbles;

    public SevenByteBlock Tag;

    public double Value;

    public EightByteBlock Header;

    public TwentyNineByteBlock Payload;

    public int Length;

    public IntPtr Pointer;

    public byte GetPriority()
    {
        return (byte)Numeric.BitExtracter(Flags, 0, 3);
    }

    public byte GetCategory()
    {
        return (byte)Numeric.BitExtracter(Flags, 3, 3);
    }

    public bool IsReady()
    {
        // Comparing with zero makes any nonzero result count as true, so the single-bit getters do
        // not depend on the exact value the extractor returns.
        return Numeric.BitExtracter(Flags, 6, 1) != 0;
    }

    public bool IsEnabled()
    {
        return Numeric.BitExtracter(Flags, 7, 1) != 0;
    }

    public byte GetLevel()
    {
        return (byte)Numeric.BitExtracter(Options, 0, 5);
    }

    public bool IsLocked()
    {
        return Numeric.BitExtracter(Options, 5, 1) != 0;
    }

    public bool IsHidden()
    {
        return Numeric.BitExtracter(Options, 6, 1) != 0;
    }

    public bool IsArchived()
    {
        return Numeric.BitExtracter(Options, 7, 1) != 0;
    }

    public byte GetMode()
    {
        return (byte)Numeric.BitExtracter(Modes, 0, 2);
    }

    public byte GetScale()
    {
        return (byte)Numeric.BitExtracter(Modes, 2, 2);
    }

    public byte GetGroup()
    {
        return (byte)Numeric.BitExtracter(Modes, 4, 4);
    }

    public byte GetLowNibble()
    {
        return (byte)Numeric.BitExtracter(Nibbles, 0, 4);
    }

    public byte GetHighNibble()
    {
        return (byte)Numeric.BitExtracter(Nibbles, 4, 4);
    }

    /// <summary>
    /// Size = 7 makes the struct occupy seven bytes even though it declares only one byte field.
    /// The other six bytes can only be reached through the struct's raw memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 7)]
    [UnsafeValueType]
    public struct SevenByteBlock
    {
        public byte FirstByte;
    }

    /// <summary>
    /// Size = 29 reserves 29 bytes behind the single declared byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 29)]
    [UnsafeValueType]
    public struct TwentyNineByteBlock
    {
        public byte FirstByte;
    }

    /// <summary>
    /// Size = 8 reserves eight bytes, of which the declared ushort covers only the first two.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [UnsafeValueType]
    public struct EightByteBlock
    {
        public ushort FirstWord;
    }
}

/// <summary>
/// The fields are set only by the constructor, so a pair cannot change after creation.
/// default(IntPair) yields 0 and 0.
/// </summary>
public struct IntPair
{
    private int m_First;

    private int m_Second;

    public IntPair(int first, int second)
    {
        m_First = first;
        m_Second = second;
    }

    public int GetFirst()
    {
        return m_First;
    }

    public int GetSecond()
    {
        return m_Second;
    }
}

internal sealed class RaygunErrorReporter : ErrorSink
{
    private readonly RaygunClient _Client;

    /// <summary>
    /// Null means no cooldown is active. Otherwise it holds the time before which non-critical
    /// reports are dropped.
    /// </summary>
    private DateTime? m_CoolDownUntil;

    private readonly TimeSpan m_ExceptionAge = TimeSpan.FromMinutes(10.0);

    /// <summary>
    /// Holds the send times of non-critical reports, oldest first, because each one is enqueued
    /// with the current time.
    /// </summary>
    private readonly Queue<DateTime> m_ExceptionTimes = new Queue<DateTime>();

    /// <summary>
    /// Doubles each time the limit is hit and is never reset, so successive cooldowns last 30, 60,
    /// 120 minutes and so on.
    /// </summary>
    private TimeSpan m_Cooldown = TimeSpan.FromMinutes(30.0);

    public RaygunErrorReporter()
    {
        // The key is obtained in two reader calls: the first returns a SecureString and the second
        // turns it into the plain string the client needs.
        _Client = new RaygunClient(ReadApiKey(ReadApiKeySecureString()));
    }

    void ErrorSink.ReportError(Exception exception, string user, bool isCritical)
    {
        this.TryLogException(exception, user, isCritical, false);
    }

    void ErrorSink.ReportWarning(Exception exception, string user, bool isCritical)
    {
        this.TryLogException(exception, user, isCritical, true);
    }

    private static SecureString ReadApiKeySecureString()
    {
        return (SecureString)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e:[-RM#'", null);
    }

    private static string ReadApiKey(SecureString secureString)
    {
        object[] arguments = new object[1];
        arguments[0] = secureString;
        return (string)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e9K-RLf!", arguments);
    }

    [Conditional("RELEASE")]
    private void TryLogException(Exception exception, string user, bool isCritical, bool inBackground)
    {
        DateTime? coolDownUntil;
        // Critical reports skip both the cooldown and the counting window, so they are never
        // dropped and never count toward the limit.
        if (isCritical)
        {
            LogException(exception, user, true, inBackground);
            return;
        }
        try
        {
            DateTime now = DateTime.Now;
            if (m_CoolDownUntil.HasValue)
            {
                DateTime current = now;
                coolDownUntil = m_CoolDownUntil;
                if (current < coolDownUntil.GetValueOrDefault() && coolDownUntil.HasValue)
                {
                    // During an active cooldown, non-critical reports are discarded without any
                    // trace.
                    return;
                }
            }
            m_CoolDownUntil = null;
            // Drops timestamps older than ten minutes. The comparison is strict, so an entry
            // exactly ten minutes old still counts.
            while (m_ExceptionTimes.Count > 0)
            {
                DateTime oldest = m_ExceptionTimes.Peek();
                if (!(now - oldest > m_ExceptionAge))
                {
                    break;
                }
                m_ExceptionTimes.Dequeue();
            }
            // At most ten non-critical reports go out per ten-minute window. For example, if ten
            // are sent within the first two minutes, an eleventh at minute three starts a cooldown
            // until minute 33. Only a wrapped report is sent for it, and that report is not
            // enqueued.
            if (m_ExceptionTimes.Count < 10)
            {
                LogException(exception, user, false, inBackground);
                m_ExceptionTimes.Enqueue(now);
            }
            else
            {
                m_CoolDownUntil = now + m_Cooldown;
                // The message is formatted with the current cooldown, before it doubles, so the
                // first throttle reports 30 minutes while the next cooldown will last 60.
                AggregateException throttled = new AggregateException(string.Format(StringResolver.ResolveString(-1973138491), m_Cooldown.TotalMinutes), exception);
                LogException(throttled, user, false, inBackground);
                m_Cooldown = TimeSpan.FromSeconds(m_Cooldown.TotalSeconds * 2.0);
            }
        }
        catch (Exception failure)
        {
            // If the throttling bookkeeping itself throws, the failure and the original exception
            // are sent together as one aggregate.
            AggregateException combined = new AggregateException(StringResolver.ResolveString(-1973138551), failure, exception);
            LogException(combined, user, false, inBackground);
        }
    }

    private void LogException(Exception exception, string user, bool isCritical, bool inBackground)
    {
        // User is set on the shared client instance just before each send, so it always reflects
        // the caller of the latest report.
        _Client.User = user;
        List<string> defaultTags;
        // Non-critical reports get one tag. Critical reports start with a null list, which stays
        // null unless the product check below adds a tag.
        if (!isCritical)
        {
            defaultTags = new List<string>();
            defaultTags.Add(StringResolver.ResolveString(-1973138610));
        }
        else
        {
            defaultTags = null;
        }
        List<string> tags = defaultTags;
        if (ProductInfoHelper.Product == DorveTo.Core.Common.Domain.ProductVersion.Product.TerrainCreator)
        {
            if (tags == null)
            {
                tags = new List<string>();
            }
            tags.Add(StringResolver.ResolveString(-1973138607));
        }
        IDictionary userCustomData = new Dictionary<string, string>
        {
            { StringResolver.ResolveString(-1973138582), exception.GetExceptionLogMessage() }
        };
        // Warnings take the background path and return without waiting. Errors use Send, which
        // waits for the call to finish.
        if (inBackground)
        {
            _Client.SendInBackground(exception, tags, userCustomData);
            return;
        }
        _Client.Send(exception, tags, userCustomData);
    }
}

/// <summary>
/// Represents an SafeHandle to a crytography algorithm hash object.
/// </summary>
internal sealed class SafeHashHandle : NativeHandleBase
{
    /// <summary>
    /// Finalizes a given cryptographic algorithm hash object.
    /// </summary>
    /// <param name="hashHandle">
    /// A pointer to the BCrypt object.
    /// </param>
    /// <returns>
    /// <c>0</c> if the function succeeds; otherwise, another value.
    /// </returns>
    [DllImport("bcrypt.dll")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    private static extern NativeMethods.NativeStatus BCryptDestroyHash(IntPtr hashHandle);

    /// <summary>
    /// A function to executed when a given pointer to a BCrypt object has been released.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the handle is released successfully; otherwise, <c>false</c>.
    /// </returns>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    protected override bool ReleaseNativeHandle()
    {
        // Any status other than Success counts as a failed release.
        return BCryptDestroyHash(this.handle) == NativeMethods.NativeStatus.Success;
    }
}

internal static class ExceptionHandlerHook
{
    private static Func<Action<Exception>, Action<Exception>> _ExceptionCallback;

    /// <summary>
    /// The value is a wrapper that takes an exception handler and returns another one. The getter
    /// fetches it through the reader on every access rather than caching it.
    /// </summary>
    public static Func<Action<Exception>, Action<Exception>> ExceptionHandler
    {
        get
        {
            return (Func<Action<Exception>, Action<Exception>>)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e9p-RQ)F", null);
        }
        set
        {
            object[] arguments = new object[1];
            arguments[0] = value;
            ResourceLoader.CreateReader().InvokeVoid(ResourceLoader.GetResourceStream(), ",9e:V-RQ)F", arguments);
        }
    }
}

internal static class ServiceRegistrar
{
    /// <summary>
    /// Maps each interface to a concrete type in the given registry. The order of the two calls
    /// does not matter because each maps a different interface.
    /// </summary>
    public static void RegisterServices(ITypeRegistry registry)
    {
        registry.RegisterMapping<IUnitConverter2, DxfHeaderFactory>();
        registry.RegisterMapping<IShapeSource, DxfShapeImporter>();
    }
}

/// <summary>
/// Each setter writes one entry through the base indexer under a key resolved from an integer id,
/// so calling the same setter again overwrites its earlier value.
/// </summary>
internal sealed class RequestParameters : IScopeTarget
{
    public void SetUri(Uri uri)
    {
        base[StringResolver.ResolveString(-1973416321)] = IScopeTarget.GetRepoUrl(uri);
    }

    public void SetStringValue(string value)
    {
        base[StringResolver.ResolveString(-1973416440)] = value;
    }

    public void SetKeys(string query)
    {
        // Only the parameter names survive: the query is split on '&', its values are thrown away
        // and the keys are joined by a separator, so "a=1&b=2" keeps just a and b.
        base[StringResolver.ResolveString(-1973416414)] = string.Join(StringResolver.ResolveString(-1973325078), QueryStringParser.Parse(query, '&', false, true, (RenderSession)null).Keys);
    }

    public void SetLowerValue(string value)
    {
        // The null-conditional operator stores null for null input. ToLowerInvariant keeps the
        // result from depending on the current culture's casing rules.
        base[StringResolver.ResolveString(-1973415994)] = value?.ToLowerInvariant();
    }

    public void SetIntValue(int value)
    {
        // Formatting with the invariant culture keeps the digits and minus sign the same on every
        // machine, for example "-42".
        base[StringResolver.ResolveString(-1973415983)] = value.ToString(CultureInfo.InvariantCulture);
    }

    public void SetTextValue(string value)
    {
        base[StringResolver.ResolveString(-1973415946)] = value;
    }

    public void SetIdentifier(string value)
    {
        base[StringResolver.ResolveString(-1973416054)] = value;
    }

    public void SetCategory(string value)
    {
        base[StringResolver.ResolveString(-1973416027)] = value;
    }

    public void SetMessage(string value)
    {
        base[StringResolver.ResolveString(-1973416122)] = value;
    }

    public void SetDetail(string value)
    {
        base[StringResolver.ResolveString(-1973416109)] = value;
    }

    public void SetLabel(string value)
    {
        base[StringResolver.ResolveString(-1973416081)] = value;
    }

    public void SetNote(string value)
    {
        base[StringResolver.ResolveString(-1973416192)] = value;
    }
}
