/*
 * Collects several small, independent components. An object contract keeps per-type serialization
 * settings, caches member tables and builds instances without running constructors. Key and
 * modifier codes from one enum set are translated to another, and a lookup maps aliases from
 * discovery metadata to their results. A one-entry guard rejects nested entry, and a singleton
 * keeps log entries in memory. A raw-input window sends native input and device-change messages to
 * its keyboard, mouse and HID drivers, and a factory picks an authority handler by authority type.
 */
using Item = Newtonsoft.Json.Linq.JToken;
using App.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;

/// <summary>
/// Per-type object contract: the constructor marks the category as Object and builds the main
/// member table over UnderlyingType. Most other members are plain get/set pairs whose values are
/// only stored here.
/// </summary>
internal sealed class InstanceFactory : SelectionState {
    private Newtonsoft.Json.MemberSerialization binding;
    private Nullable<BindingLayer> dilValue;
    private Nullable<BindingPriority> qwValue;
    /// <summary>
    /// Built once in the constructor and never replaced; HasFlag enumerates it as PropertyBinding
    /// items.
    /// </summary>
    private readonly MemberBindingTable typeCache;
    private Newtonsoft.Json.Serialization.ExtensionDataSetter fntHandle;
    private EntryEnumerator ikgHandle;
    private Func<string, string> nameResolver;
    /// <summary>
    /// Kept in step with targetType by SetTargetType, which recomputes it on each assignment.
    /// </summary>
    internal bool isJphType;
    /// <summary>
    /// Stays null until HasFlag first runs; after that it holds the cached answer.
    /// </summary>
    private Nullable<bool> hasFlag;
    private ParamsHandler<object> publicHandle;
    private ParamsHandler<object> internalHandle;
    /// <summary>
    /// Created on first request by GetSecondaryCache rather than in the constructor.
    /// </summary>
    private MemberBindingTable secondaryCache;
    private Type targetType;

    public InstanceFactory(Type type) : base(type) {
        Category = InitPhase.Object;
        typeCache = new MemberBindingTable(UnderlyingType);
    }

    public Newtonsoft.Json.MemberSerialization GetBinding() {
        return binding;
    }

    public void SetBinding(Newtonsoft.Json.MemberSerialization value) {
        binding = value;
    }

    public Nullable<BindingLayer> GetDilValue() {
        return dilValue;
    }

    public void SetDilValue(Nullable<BindingLayer> value) {
        dilValue = value;
    }

    public Nullable<BindingPriority> GetQwValue() {
        return qwValue;
    }

    public void SetQwValue(Nullable<BindingPriority> value) {
        qwValue = value;
    }

    public MemberBindingTable GetTypeCache() {
        return typeCache;
    }

    /// <summary>
    /// The first call creates the table over the same UnderlyingType as typeCache, and later calls
    /// return that same instance.
    /// </summary>
    public MemberBindingTable GetSecondaryCache() {
        if (secondaryCache == null) {
            secondaryCache = new MemberBindingTable(UnderlyingType);
        }
        return secondaryCache;
    }

    public ParamsHandler<object> GetPublicHandle() {
        return publicHandle;
    }

    public void SetPublicHandle(ParamsHandler<object> value) {
        publicHandle = value;
    }

    internal ParamsHandler<object> GetInternalHandle() {
        return internalHandle;
    }

    internal void SetInternalHandle(ParamsHandler<object> value) {
        internalHandle = value;
    }

    public Newtonsoft.Json.Serialization.ExtensionDataSetter GetFntHandle() {
        return fntHandle;
    }

    public void SetFntHandle(Newtonsoft.Json.Serialization.ExtensionDataSetter value) {
        fntHandle = value;
    }

    public EntryEnumerator GetIkgHandle() {
        return ikgHandle;
    }

    public void SetIkgHandle(EntryEnumerator value) {
        ikgHandle = value;
    }

    public Type GetTargetType() {
        return targetType;
    }

    /// <summary>
    /// Setting the type also refreshes isJphType, so the two fields must be changed only through
    /// this method to stay consistent.
    /// </summary>
    public void SetTargetType(Type value) {
        targetType = value;
        // True for JToken or any type derived from it, such as JObject; false for null or an
        // unrelated type such as string.
        isJphType = value != null && typeof(Item).IsAssignableFrom(value);
    }

    public Func<string, string> GetNameResolver() {
        return nameResolver;
    }

    public void SetNameResolver(Func<string, string> value) {
        nameResolver = value;
    }

    /// <summary>
    /// The answer is computed once and cached in hasFlag, so later changes to the layer value or to
    /// typeCache's members do not change what later calls return. A non-zero contract layer sets it
    /// at once; otherwise one qualifying member in typeCache is needed, and an empty table gives
    /// false.
    /// </summary>
    internal bool HasFlag() {
        if (!hasFlag.HasValue) {
            hasFlag = false;
            // An unset layer reads as 0 through GetValueOrDefault, so null and zero both fall
            // through to the member scan.
            if (GetDilValue().GetValueOrDefault() != 0) {
                hasFlag = true;
            } else {
                foreach (PropertyBinding property in GetTypeCache()) {
                    // One member is enough: a non-zero layer, or an alignment that holds every bit
                    // of ValueAlignment.Populate, sets the flag and stops the scan.
                    if (property.GetLayer() != 0 || (property.GetAlignment() & ValueAlignment.Populate) == ValueAlignment.Populate) {
                        hasFlag = true;
                        break;
                    }
                }
            }
        }
        // hasFlag always has a value at this point, so GetValueOrDefault just unwraps it.
        return hasFlag.GetValueOrDefault();
    }

    /// <summary>
    /// Builds an instance of the active type without running any constructor, so no field initializers or
    /// constructor logic apply. The caller has to populate the object itself.
    /// </summary>
    [SecuritySafeCritical]
    internal object CreateUninitialized() {
        // Refuses to create the instance unless the domain is homogenous and fully trusted, reporting the active type in
        // the message.
        if (!ConverterFactory.IsHomogenousFullTrust()) {
            throw new ProcessingException2(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973382077), CultureInfo.InvariantCulture, GetActiveType()));
        }
        // No constructor runs, so every field of the new object holds its type's default value
        // (null, zero or false) until the caller assigns it.
        return FormatterServices.GetUninitializedObject(GetActiveType());
    }
}
/// <summary>
/// Adds CommandOptions.Forced to whatever options the caller passed and then defers to the base
/// factory; the other flags and all other arguments pass through unchanged.
/// </summary>
internal sealed class DefaultFlagResolver : DefaultSessionFactory {
    public override IBinding CreateCommand(AssemblyInfo assembly, INativeHandleHolder holder, IBinding binding, bool flag, int first, int second, CommandOptions options) {
        options |= CommandOptions.Forced;
        return base.CreateCommand(assembly, holder, binding, flag, first, second, options);
    }
}
internal sealed class KeyMapper {
    /// <summary>
    /// Translates one key code into the other enum by a fixed table: letters, digits, function keys
    /// F1 to F24, keypad, navigation and modifier keys. Any key not listed yields KeyCode.None
    /// instead of throwing.
    /// </summary>
    public static KeyCode MapKey(ItemIdList key) {
        switch (key) {
        case ItemIdList.Escape:
            return KeyCode.Escape;
        case ItemIdList.F1:
            return KeyCode.F1;
        case ItemIdList.F2:
            return KeyCode.F2;
        case ItemIdList.F3:
            return KeyCode.F3;
        case ItemIdList.F4:
            return KeyCode.F4;
        case ItemIdList.F5:
            return KeyCode.F5;
        case ItemIdList.F6:
            return KeyCode.F6;
        case ItemIdList.F7:
            return KeyCode.F7;
        case ItemIdList.F8:
            return KeyCode.F8;
        case ItemIdList.F9:
            return KeyCode.F9;
        case ItemIdList.F10:
            return KeyCode.F10;
        case ItemIdList.F11:
            return KeyCode.F11;
        case ItemIdList.F12:
            return KeyCode.F12;
        case ItemIdList.F13:
            return KeyCode.F13;
        case ItemIdList.F14:
            return KeyCode.F14;
        case ItemIdList.F15:
            return KeyCode.F15;
        case ItemIdList.F16:
            return KeyCode.F16;
        case ItemIdList.F17:
            return KeyCode.F17;
        case ItemIdList.F18:
            return KeyCode.F18;
        case ItemIdList.F19:
            return KeyCode.F19;
        case ItemIdList.F20:
            return KeyCode.F20;
        case ItemIdList.F21:
            return KeyCode.F21;
        case ItemIdList.F22:
            return KeyCode.F22;
        case ItemIdList.F23:
            return KeyCode.F23;
        case ItemIdList.F24:
            return KeyCode.F24;
        // Top-row digits map to the Number keys; keypad digits are handled apart and map to the
        // Keypad keys.
        case ItemIdList.D0:
            return KeyCode.Number0;
        case ItemIdList.D1:
            return KeyCode.Number1;
        case ItemIdList.D2:
            return KeyCode.Number2;
        case ItemIdList.D3:
            return KeyCode.Number3;
        case ItemIdList.D4:
            return KeyCode.Number4;
        case ItemIdList.D5:
            return KeyCode.Number5;
        case ItemIdList.D6:
            return KeyCode.Number6;
        case ItemIdList.D7:
            return KeyCode.Number7;
        case ItemIdList.D8:
            return KeyCode.Number8;
        case ItemIdList.D9:
            return KeyCode.Number9;
        case ItemIdList.A:
            return KeyCode.A;
        case ItemIdList.B:
            return KeyCode.B;
        case ItemIdList.C:
            return KeyCode.C;
        case ItemIdList.D:
            return KeyCode.D;
        case ItemIdList.E:
            return KeyCode.E;
        case ItemIdList.F:
            return KeyCode.F;
        case ItemIdList.G:
            return KeyCode.G;
        case ItemIdList.H:
            return KeyCode.H;
        case ItemIdList.I:
            return KeyCode.I;
        case ItemIdList.J:
            return KeyCode.J;
        case ItemIdList.K:
            return KeyCode.K;
        case ItemIdList.L:
            return KeyCode.L;
        case ItemIdList.M:
            return KeyCode.M;
        case ItemIdList.N:
            return KeyCode.N;
        case ItemIdList.O:
            return KeyCode.O;
        case ItemIdList.P:
            return KeyCode.P;
        case ItemIdList.Q:
            return KeyCode.Q;
        case ItemIdList.R:
            return KeyCode.R;
        case ItemIdList.S:
            return KeyCode.S;
        case ItemIdList.T:
            return KeyCode.T;
        case ItemIdList.U:
            return KeyCode.U;
        case ItemIdList.V:
            return KeyCode.V;
        case ItemIdList.W:
            return KeyCode.W;
        case ItemIdList.X:
            return KeyCode.X;
        case ItemIdList.Y:
            return KeyCode.Y;
        case ItemIdList.Z:
            return KeyCode.Z;
        case ItemIdList.Tab:
            return KeyCode.Tab;
        case ItemIdList.CapsLock:
            return KeyCode.CapsLock;
        case ItemIdList.LeftCtrl:
            return KeyCode.ControlLeft;
        case ItemIdList.LeftShift:
            return KeyCode.ShiftLeft;
        case ItemIdList.LeftAlt:
            return KeyCode.AltLeft;
        case ItemIdList.Menu:
            return KeyCode.Menu;
        case ItemIdList.LeftGui:
            return KeyCode.WinLeft;
        case ItemIdList.RightGui:
            return KeyCode.WinRight;
        case ItemIdList.Space:
            return KeyCode.Space;
        case ItemIdList.RightAlt:
            return KeyCode.AltRight;
        // Both Menu and Application map to KeyCode.Menu, so the mapping cannot be reversed for
        // these two keys.
        case ItemIdList.Application:
            return KeyCode.Menu;
        case ItemIdList.RightCtrl:
            return KeyCode.ControlRight;
        case ItemIdList.RightShift:
            return KeyCode.ShiftRight;
        case ItemIdList.Return:
            return KeyCode.Enter;
        case ItemIdList.Backspace:
            return KeyCode.BackSpace;
        case ItemIdList.Semicolon:
            return KeyCode.Semicolon;
        case ItemIdList.Slash:
            return KeyCode.Slash;
        // Several punctuation keys map to differently named codes: Grave becomes Tilde and Equals
        // becomes Plus.
        case ItemIdList.Grave:
            return KeyCode.Tilde;
        case ItemIdList.LeftBracket:
            return KeyCode.BracketLeft;
        case ItemIdList.Backslash:
            return KeyCode.BackSlash;
        case ItemIdList.RightBracket:
            return KeyCode.BracketRight;
        case ItemIdList.Apostrophe:
            return KeyCode.Quote;
        case ItemIdList.Equals:
            return KeyCode.Plus;
        case ItemIdList.Comma:
            return KeyCode.Comma;
        case ItemIdList.Minus:
            return KeyCode.Minus;
        case ItemIdList.Period:
            return KeyCode.Period;
        case ItemIdList.Home:
            return KeyCode.Home;
        case ItemIdList.End:
            return KeyCode.End;
        case ItemIdList.Delete:
            return KeyCode.Delete;
        case ItemIdList.PageUp:
            return KeyCode.PageUp;
        case ItemIdList.PageDown:
            return KeyCode.PageDown;
        case ItemIdList.Pause:
            return KeyCode.Pause;
        case ItemIdList.NumLockClear:
            return KeyCode.NumLock;
        case ItemIdList.ScrollLock:
            return KeyCode.ScrollLock;
        case ItemIdList.PrintScreen:
            return KeyCode.PrintScreen;
        case ItemIdList.Clear:
            return KeyCode.Clear;
        case ItemIdList.Insert:
            return KeyCode.Insert;
        case ItemIdList.Keypad0:
            return KeyCode.Keypad0;
        case ItemIdList.Keypad1:
            return KeyCode.Keypad1;
        case ItemIdList.Keypad2:
            return KeyCode.Keypad2;
        case ItemIdList.Keypad3:
            return KeyCode.Keypad3;
        case ItemIdList.Keypad4:
            return KeyCode.Keypad4;
        case ItemIdList.Keypad5:
            return KeyCode.Keypad5;
        case ItemIdList.Keypad6:
            return KeyCode.Keypad6;
        case ItemIdList.Keypad7:
            return KeyCode.Keypad7;
        case ItemIdList.Keypad8:
            return KeyCode.Keypad8;
        case ItemIdList.Keypad9:
            return KeyCode.Keypad9;
        case ItemIdList.KeypadDecimal:
            return KeyCode.KeypadDecimal;
        case ItemIdList.KeypadPlus:
            return KeyCode.KeypadAdd;
        case ItemIdList.KeypadMinus:
            return KeyCode.KeypadSubtract;
        case ItemIdList.KeypadDivide:
            return KeyCode.KeypadDivide;
        case ItemIdList.KeypadMultiply:
            return KeyCode.KeypadMultiply;
        case ItemIdList.KeypadEnter:
            return KeyCode.KeypadEnter;
        case ItemIdList.Up:
            return KeyCode.Up;
        case ItemIdList.Down:
            return KeyCode.Down;
        case ItemIdList.Left:
            return KeyCode.Left;
        case ItemIdList.Right:
            return KeyCode.Right;
        case ItemIdList.Sleep:
            return KeyCode.Sleep;
        // Unmapped values, including ones added to ItemIdList later, end here and yield
        // KeyCode.None.
        default:
            return KeyCode.None;
        }
    }

    /// <summary>
    /// Merges left and right variants into one flag per modifier. For example, LeftCtrl combined
    /// with RightShift yields Control with Shift. Input bits other than Alt, Ctrl and Shift are
    /// ignored, and empty input gives 0.
    /// </summary>
    public static ModifierKeys2 MapModifiers(SnapshotMeta modifiers) {
        ModifierKeys2 result = 0;
        if ((modifiers & (SnapshotMeta.LeftAlt | SnapshotMeta.RightAlt)) != 0) {
            result |= ModifierKeys2.Alt;
        }
        if ((modifiers & (SnapshotMeta.LeftCtrl | SnapshotMeta.RightCtrl)) != 0) {
            result |= ModifierKeys2.Control;
        }
        if ((modifiers & (SnapshotMeta.LeftShift | SnapshotMeta.RightShift)) != 0) {
            result |= ModifierKeys2.Shift;
        }
        return result;
    }
}
/// <summary>
/// Reports readiness unconditionally; IsReady returns true on every call.
/// </summary>
internal sealed class ActiveMarker : IReadyState {
    public bool IsReady() {
        return true;
    }
}
internal sealed class KeyedResolver : IRequestBuilder {
    /// <summary>
    /// Keyed by alias with the default string comparer, which is ordinal and case-sensitive, so
    /// aliases that differ only in case are separate keys.
    /// </summary>
    private readonly IDictionary<string, OpenResult> entries = new Dictionary<string, OpenResult>();

    /// <summary>
    /// Flattens every result's aliases into one map. A null document, null metadata or a null alias
    /// list is treated as empty. An alias that appears twice, in one result or across results,
    /// makes Dictionary.Add throw ArgumentException, and a null alias makes it throw
    /// ArgumentNullException.
    /// </summary>
    public KeyedResolver(DiscoveryDocument document) {
        IEnumerable<OpenResult> results = document?.Metadata;
        foreach (OpenResult result in results ?? Enumerable.Empty<OpenResult>()) {
            IEnumerable<string> keys = result.Aliases;
            foreach (string key in keys ?? Enumerable.Empty<string>()) {
                entries.Add(key, result);
            }
        }
    }

    /// <summary>
    /// A null key is looked up as the empty string. The lookup and whether it succeeded are logged
    /// before the missing case throws, so failed lookups are logged too. The logger must be
    /// non-null.
    /// </summary>
    public OpenResult BuildRequest(string key, ILogger2 logger) {
        OpenResult result;
        entries.TryGetValue(key ?? string.Empty, out result);
        logger.Debug(string.Format(StringResolver.ResolveString(-1973318916), key, result != null));
        if (result == null) {
            throw new Microsoft.Identity.Client.MsalClientException(StringResolver.ResolveString(-1973307334), MessageFormatter2.FormatBracketed(key));
        }
        return result;
    }
}
/// <summary>
/// Single-level entry guard: Enter sets a flag and hands back a disposable that clears it, and a
/// second Enter before that disposal throws. IsReady reports whether the guard is currently held.
/// </summary>
internal sealed class ReentrancyGuard : IGuardState, IReadinessCheck {
    private bool isEntered;
    bool IReadinessCheck.IsReady() {
        return isEntered;
    }
    IDisposable IGuardState.Enter() {
        if (isEntered) {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973093248));
        }
        isEntered = true;
        // Disposing the returned object runs Release, which lets the next Enter succeed.
        return DisposableAction.Create(new Action(Release));
    }
    private void Release() {
        isEntered = false;
    }
}
/// <summary>
/// Process-wide in-memory log reached through GetInstance; the private constructor means only the
/// static constructor creates one. The enabled switch is static and is only stored and read by
/// IsEnabled and SetEnabled; the writing methods add entries without checking it.
/// </summary>
internal sealed class MessageLog : ILogSink<LogEntry> {
    private static bool enabled;
    private MessageSeverity level;
    private static readonly MessageLog instance;
    static MessageLog() {
        instance = new MessageLog();
    }
    private List<LogEntry> entries = new List<LogEntry>();
    private MessageLog() {
    }
    public static bool IsEnabled() {
        return enabled;
    }
    public static void SetEnabled(bool value) {
        enabled = value;
    }
    public static ILogSink<LogEntry> GetInstance() {
        return instance;
    }
    public void Add(LogEntry entry) {
        entries.Add(entry);
    }
    public void Clear() {
        entries.Clear();
    }
    /// <summary>
    /// The three write methods differ only in severity: Write records Info with no extra text,
    /// WriteWithContext records Warning, and WriteWithSource records Error, each with its second
    /// argument attached.
    /// </summary>
    public void Write(string message) {
        entries.Add(new LogEntry(MessageSeverity.Info, message, null));
    }
    public void WriteWithContext(string message, string context) {
        entries.Add(new LogEntry(MessageSeverity.Warning, message, context));
    }
    public void WriteWithSource(string message, string source) {
        entries.Add(new LogEntry(MessageSeverity.Error, message, source));
    }
    /// <summary>
    /// Returns the live list, not a copy, so callers see later additions and can change the log's
    /// contents.
    /// </summary>
    public IList<LogEntry> GetEntries() {
        return entries;
    }
    public MessageSeverity Level {
        get {
            return level;
        }
    }
}
/// <summary>
/// Raw-input window that owns a keyboard, a mouse and a HID driver, all bound to its own window
/// handle. It also registers for device-interface notifications so device changes reach
/// HandleMessage.
/// </summary>
internal sealed class DeviceMonitor : RawInputDriverBase {
    private RawKeyboardDriver keyboard;
    private HidDeviceEnumerator mouse;
    private RawHidDriver hid;
    private IntPtr notificationHandle;
    /// <summary>
    /// Parsed once during type initialization from a resolved string; RegisterNotification uses it
    /// as the notification filter's class GUID.
    /// </summary>
    private static readonly Guid deviceInterfaceGuid = new Guid(StringResolver.ResolveString(-1973087562));

    /// <summary>
    /// Builds the notification filter on the stack, sets its size field from the struct's native
    /// size, and passes its address only for the length of the call. The returned handle is what
    /// DisposeNotifications later unregisters.
    /// </summary>
    private static unsafe IntPtr RegisterNotification(MessageOnlyWindow window) {
        BroadcastDeviceInterface filter = default(BroadcastDeviceInterface);
        filter.size = NativeStructSize.SizeOf<BroadcastDeviceInterface>(filter);
        filter.deviceType = DeviceBroadcastType.DeviceInterface;
        filter.classGuid = deviceInterfaceGuid;
        return NativeDisplay.RegisterDeviceNotification(window.GetHandle(), new IntPtr(&filter), DeviceNotifyFlags.WindowHandle);
    }

    /// <summary>
    /// Input messages go to the driver that matches the raw-input header's device type. A driver
    /// returning true means it handled the event, and the method returns zero without calling the
    /// base handler. Otherwise, and for every other message, the base handler runs.
    /// </summary>
    protected override IntPtr HandleMessage(IntPtr window, Handle message, IntPtr wParam, IntPtr lParam) {
        try {
            switch (message) {
            case Handle.INPUT:
                MemoryRegion header;
                // The header is used only when the read returns the expected native size; a short
                // or failed read skips driver dispatch and falls through to the base handler.
                if (NativeDisplay.GetRawInputHeader(lParam, out header) == MemoryRegion.NativeSize) {
                    switch (header.Block) {
                    case NativeBlock.KEYBOARD:
                        if (((RawKeyboardDriver)GetKeyboard()).ProcessKeyboardEvent(lParam)) {
                            return IntPtr.Zero;
                        }
                        break;
                    case NativeBlock.MOUSE:
                        if (((HidDeviceEnumerator)GetMouse()).ApplyInput(lParam)) {
                            return IntPtr.Zero;
                        }
                        break;
                    case NativeBlock.HID:
                        if (((RawHidDriver)GetHid()).ProcessEvent(lParam)) {
                            return IntPtr.Zero;
                        }
                        break;
                    }
                }
                break;
            // A device change refreshes all three drivers' device lists, then still passes the
            // message to the base handler.
            case Handle.DEVICECHANGE:
                ((RawKeyboardDriver)GetKeyboard()).RefreshDevices();
                ((HidDeviceEnumerator)GetMouse()).Refresh();
                ((RawHidDriver)GetHid()).RefreshDevices();
                break;
            }
            return base.HandleMessage(window, message, wParam, lParam);
        } catch (Exception) {
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Drivers are created before the notification is registered, so each one exists by the time a
    /// device-change message can reach HandleMessage.
    /// </summary>
    protected override void CreateDrivers() {
        keyboard = new RawKeyboardDriver(GetWindow().GetHandle());
        mouse = new HidDeviceEnumerator(GetWindow().GetHandle());
        hid = new RawHidDriver(GetWindow().GetHandle());
        notificationHandle = RegisterNotification(GetWindow());
    }

    protected override void DisposeNotifications(bool disposing) {
        // disposed guards this, so the notification is unregistered and the base cleanup runs at most
        // while it is false.
        if (!disposed) {
            NativeDisplay.UnregisterDeviceNotification(notificationHandle);
            base.DisposeWindow(disposing);
        }
    }

    /// <summary>
    /// Queries with a null array and a count of 0, so the call only reports how many devices there
    /// are through count.
    /// </summary>
    public static int GetDeviceCount() {
        int count = 0;
        NativeDisplay.GetRawInputDeviceList((HandleInfo[])null, ref count, NativeStructSizes.FifthStructSize);
        return count;
    }

    /// <summary>
    /// Sizes the array from a first count query, then fills it with a second call that uses the
    /// same struct size.
    /// </summary>
    public static HandleInfo[] GetDevices() {
        int count = GetDeviceCount();
        HandleInfo[] devices = new HandleInfo[count];
        for (int i = 0; i < count; i++) {
            devices[i] = default(HandleInfo);
        }
        NativeDisplay.GetRawInputDeviceList(devices, ref count, NativeStructSizes.FifthStructSize);
        return devices;
    }

    /// <summary>
    /// The three getters expose the concrete drivers through the base interfaces; HandleMessage
    /// casts them back to the concrete types to reach driver-specific methods.
    /// </summary>
    public override IReader GetKeyboard() {
        return keyboard;
    }

    public override IPointSource GetMouse() {
        return mouse;
    }

    public override IIndexedLookup GetHid() {
        return hid;
    }
}
internal static class AuthProviderFactory {
    /// <summary>
    /// Chooses a handler by authority type: Adfs gets HeaderFilter and Aad gets
    /// AadAuthorityValidator, both built on the session. B2C gets a CompletionAction that ignores
    /// the session. Any other value breaks out of the switch and throws InvalidOperationException.
    /// </summary>
    public static ICommandRunner CreateProvider(ActionContext context, RenderSession session) {
        switch (context.GetAuthorityType()) {
        default:
            break;
        case AuthorityType.Adfs:
            return new HeaderFilter(session);
        case AuthorityType.Aad:
            return new AadAuthorityValidator(session);
        case AuthorityType.B2C:
            return new CompletionAction();
        }
        throw new InvalidOperationException(StringResolver.ResolveString(-1973318875));
    }
}
