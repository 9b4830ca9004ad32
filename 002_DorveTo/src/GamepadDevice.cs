/*
 * Reads controller input and capabilities and drives vibration through function pointers resolved
 * from a native module at construction time, then converts the native structures into the
 * program's DeviceState and DeviceInfo2 values. The nested NativeGamepadLibrary loads the first
 * module it can find and binds three delegates. Each method that calls into the module checks its
 * delegate for null first, so a missing module or export yields a default result or false instead
 * of an exception. Dispose frees the module, and nothing here loads it again.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Wraps invocations to the native gamepad input library.
/// </summary>
internal sealed partial class GamepadDevice : IIndexedLookup, IDisposable
{
    /// <summary>
    /// Initializes wrapper.
    /// </summary>
    public GamepadDevice()
    {
        // The native module is loaded as soon as the wrapper is constructed. If no candidate
        // module loads, construction still succeeds and every delegate stays null.
        nativeLibrary = new NativeGamepadLibrary();
    }

    /// <summary>
    /// Identifier reported for every controller of this kind.
    /// </summary>
    private static readonly Guid DeviceGuid = new Guid( StringResolver.ResolveString( -1973087094 ) );

    /// <summary>
    /// Provides access to the native library.
    /// </summary>
    private readonly NativeGamepadLibrary nativeLibrary;

    /// <summary>
    /// Retrieves the current output state of the specified indexed controller.
    /// </summary>
    public DeviceState GetPoint( int user )
    {
        StateReport rawState;

        // Without a bound state function the caller gets the same default value as for a failed
        // query, so the two cases cannot be told apart.
        if ( nativeLibrary.GetStateFunction == null )
        {
            return default( DeviceState );
        }

        // The int index is cast to ControllerIndex without a range check, so an out-of-range index
        // is left for the native function to reject with a non-success code.
        var res = nativeLibrary.GetStateFunction( (ControllerIndex)user, out rawState );
        var result = default( DeviceState );

        // On any non-success code, result stays default and SetConnected(true) is never called on
        // it.
        if ( res == ResultCode.Success )
        {
            result.SetConnected( true );
            result.SetAxis( 0, rawState.Gamepad.ThumbLeftX );
            // The Y axes are negated, and the negation happens in int before the cast. For -32768
            // it gives 32768, which Math.Min clamps to 32767 so the cast back to short does not
            // wrap around.
            result.SetAxis( 1, (short)Math.Min( short.MaxValue, -rawState.Gamepad.ThumbLeftY ) );
            // The trigger byte is handed to MathHelper.Interpolate with the source range 0–255 and
            // the full short range as the target, so it lands on the same scale as the stick axes.
            result.SetAxis( 2, (short)MathHelper.Interpolate( rawState.Gamepad.LeftTrigger, 0, 255, short.MinValue, short.MaxValue ) );
            result.SetAxis( 3, rawState.Gamepad.ThumbRightX );
            result.SetAxis( 4, (short)Math.Min( short.MaxValue, -rawState.Gamepad.ThumbRightY ) );
            result.SetAxis( 5, (short)MathHelper.Interpolate( rawState.Gamepad.RightTrigger, 0, 255, short.MinValue, short.MaxValue ) );

            result.SetButton( 0, (rawState.Gamepad.Buttons & GamepadButtons.A) != 0 ); //0
            result.SetButton( 1, (rawState.Gamepad.Buttons & GamepadButtons.B) != 0 );
            result.SetButton( 2, (rawState.Gamepad.Buttons & GamepadButtons.X) != 0 );
            result.SetButton( 3, (rawState.Gamepad.Buttons & GamepadButtons.Y) != 0 );

            result.SetButton( 4, (rawState.Gamepad.Buttons & GamepadButtons.LeftShoulder) != 0 );
            result.SetButton( 5, (rawState.Gamepad.Buttons & GamepadButtons.RightShoulder) != 0 ); //5

            result.SetButton( 6, (rawState.Gamepad.Buttons & GamepadButtons.Back) != 0 );
            result.SetButton( 7, (rawState.Gamepad.Buttons & GamepadButtons.Start) != 0 );
            result.SetButton( 8, (rawState.Gamepad.Buttons & GamepadButtons.LeftThumb) != 0 ); //8
            result.SetButton( 9, (rawState.Gamepad.Buttons & GamepadButtons.RightThumb) != 0 );

            result.SetButton( 10, (rawState.Gamepad.Buttons & GamepadButtons.Guide) != 0 );

            // The d-pad bits are folded into a single hat value rather than reported as separate
            // buttons.
            result.SetHat( ControlId.Hat0, new AccessMode( MapDpad( rawState.Gamepad.Buttons ) ) );
        }

        return result;
    }

    /// <summary>
    /// Converts a set of dpad flags to a discrete value.
    /// </summary>
    /// <param name="buttons">The dpad flags to convert.</param>
    /// <returns>The converted value.</returns>
    private HatDirection MapDpad( GamepadButtons buttons )
    {
        GamepadButtons test;

        // eight-way
        test = GamepadButtons.DPadUp | GamepadButtons.DPadLeft;
        // Diagonals are tested before single directions. Otherwise Up+Left would match the Up test
        // first and be reported as Up.
        if ( (buttons & test) == test )
        {
            return HatDirection.UpLeft;
        }

        test = GamepadButtons.DPadUp | GamepadButtons.DPadRight;
        if ( (buttons & test) == test )
        {
            return HatDirection.UpRight;
        }

        test = GamepadButtons.DPadDown | GamepadButtons.DPadLeft;
        if ( (buttons & test) == test )
        {
            return HatDirection.DownLeft;
        }

        test = GamepadButtons.DPadDown | GamepadButtons.DPadRight;
        if ( (buttons & test) == test )
        {
            return HatDirection.DownRight;
        }

        // four-way
        if ( (buttons & GamepadButtons.DPadUp) == GamepadButtons.DPadUp )
        {
            return HatDirection.Up;
        }

        if ( (buttons & GamepadButtons.DPadRight) == GamepadButtons.DPadRight )
        {
            return HatDirection.Right;
        }

        if ( (buttons & GamepadButtons.DPadDown) == GamepadButtons.DPadDown )
        {
            return HatDirection.Down;
        }

        if ( (buttons & GamepadButtons.DPadLeft) == GamepadButtons.DPadLeft )
        {
            return HatDirection.Left;
        }

        // not pressed
        return HatDirection.Centered;
    }

    /// <summary>
    /// Retrieves the capability set of the gamepad.
    /// </summary>
    public DeviceInfo2 GetItem( int user )
    {
        DeviceCapabilities raw;
        if ( nativeLibrary.GetStateExFunction == null )
        {
            return default( DeviceInfo2 );
        }

        // This query goes through GetStateExFunction with ReservedFlags.None, and its out
        // structure is DeviceCapabilities rather than StateReport.
        var res = nativeLibrary.GetStateExFunction( (ControllerIndex)user, ReservedFlags.None, out raw );

        if ( res == ResultCode.Success )
        {
            // The button count is the number of bits set in the reported button mask. It is not a
            // fixed total.
            var buttonCount = CountButtons( raw.Gamepad.Buttons );
            // Axis count depends on values in the capability report. A report with all six stick
            // and trigger fields non-zero gives 6, and one with only the triggers set gives 2.
            var axisCount = CountAxes( ref raw.Gamepad );

            return new DeviceInfo2( axisCount, buttonCount, 1, true );
        }

        return default( DeviceInfo2 );
    }

    /// <summary>
    /// Retrieves the serial number of a controller.
    /// </summary>
    public string GetSerialNumber( int user )
    {
        // Returns an empty string for every index; no serial is requested from the native module.
        return string.Empty;
    }

    /// <summary>
    /// Retrieves the identifier of a controller.
    /// </summary>
    public Guid GetIdentifier( int user )
    {
        return DeviceGuid;
    }

    /// <summary>
    /// Sets state of controller's vibration motors.
    /// </summary>
    public bool SetVibration( int user, float leftMotor, float rightMotor )
    {
        // Inputs are clamped to 0–1 before scaling. For example, 0.5 becomes 0.5 * 65535 =
        // 32767.5, which the cast truncates to 32767, while 2.0 is first clamped to 1 and gives
        // 65535.
        leftMotor = CombinatoricsHelper.Clamp( leftMotor, 0f, 1f );
        rightMotor = CombinatoricsHelper.Clamp( rightMotor, 0f, 1f );

        VibrationData rawVibration = new VibrationData( (ushort)(leftMotor * ushort.MaxValue), (ushort)(rightMotor * ushort.MaxValue) );
        if ( nativeLibrary.SetVibrationFunction == null )
        {
            return false;
        }

        // Success is reported only when the native call returns ResultCode.Success.
        return nativeLibrary.SetVibrationFunction( (ControllerIndex)user, ref rawVibration ) == ResultCode.Success;
    }

    /// <summary>
    /// Counts the axes of a gamepad that report a non-zero value.
    /// </summary>
    private int CountAxes( ref GamepadData gamepad )
    {
        var sum = 0;

        // Each field adds one only when it is non-zero, so the sum is in the range 0–6.
        sum += gamepad.ThumbLeftX == 0 ? 0 : 1;
        sum += gamepad.ThumbLeftY == 0 ? 0 : 1;
        sum += gamepad.ThumbRightX == 0 ? 0 : 1;
        sum += gamepad.ThumbRightY == 0 ? 0 : 1;
        sum += gamepad.LeftTrigger == 0 ? 0 : 1;
        sum += gamepad.RightTrigger == 0 ? 0 : 1;

        return sum;
    }

    /// <summary>
    /// Counts bits.
    /// </summary>
    private int GetNumberOfSetBits( int i )
    {
        // Parallel bit count. For i = 3: 3 - (1 & 0x55555555) = 2; then (2 & 0x33333333) + (0 &
        // 0x33333333) = 2; then ((2 + 0) & 0x0F0F0F0F) * 0x01010101 = 0x02020202, and shifting
        // right by 24 gives 2.
        i = i - ((i >> 1) & 0x55555555);
        i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
        return (((i + (i >> 4)) & 0x0F0F0F0F) * 0x01010101) >> 24;
    }

    /// <summary>
    /// Counts the buttons set in the given flags.
    /// </summary>
    private int CountButtons( GamepadButtons buttons )
    {
        // The cast to ushort keeps only the low 16 bits of the mask, so the input to the bit count
        // is never negative.
        return GetNumberOfSetBits( (ushort)buttons );
    }

    public void Dispose()
    {
        Dispose( true );
        GC.SuppressFinalize( this );
    }

    private void Dispose( bool disposing )
    {
        if ( disposing )
        {
            // Frees the native module. The delegates held by nativeLibrary are not cleared here.
            nativeLibrary.Dispose();
        }
    }
    #region native

    /// <summary>
    /// The field order and widths must match the structure the native vibration function reads.
    /// Reordering them would misplace the motor speeds.
    /// </summary>
    private struct VibrationData
    {
        public ushort LeftMotor;
        public ushort RightMotor;

        public VibrationData( ushort leftMotor, ushort rightMotor )
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }
    }

    /// <summary>
    /// Provides access to native library method.
    /// </summary>
    private sealed class NativeGamepadLibrary : IDisposable
    {
        /// <summary>
        /// Contains a reference to the native library.
        /// </summary>
        private nint nativeLib;

        /// <summary>
        /// Retrieves the extended state and capabilities of a controller.
        /// </summary>
        internal GetStateExDelegate GetStateExFunction;

        /// <summary>
        /// Retrieves the state of a controller.
        /// </summary>
        internal GetStateDelegate GetStateFunction;

        /// <summary>
        /// Sets the vibration of a controller.
        /// </summary>
        internal SetVibrationDelegate SetVibrationFunction;

        internal NativeGamepadLibrary()
        {
            // Candidate modules are tried in a fixed order, and each later attempt runs only while
            // nativeLib is still zero, so the first one that loads wins.
            nativeLib = NativeDisplay.LoadLibrary( StringResolver.ResolveString( -1973087374 ) );
            if ( nativeLib == IntPtr.Zero )
            {
                nativeLib = NativeDisplay.LoadLibrary( StringResolver.ResolveString( -1973087486 ) );
            }
            if ( nativeLib == IntPtr.Zero )
            {
                nativeLib = NativeDisplay.LoadLibrary( StringResolver.ResolveString( -1973087470 ) );
            }
            if ( nativeLib == IntPtr.Zero )
            {
                nativeLib = NativeDisplay.LoadLibrary( StringResolver.ResolveString( -1973087454 ) );
            }
            if ( nativeLib == IntPtr.Zero )
            {
                nativeLib = NativeDisplay.LoadLibrary( StringResolver.ResolveString( -1973087438 ) );
            }

            // When no module loads, the constructor returns before binding, and
            // GetStateExFunction, GetStateFunction and SetVibrationFunction all remain null.
            if ( nativeLib == IntPtr.Zero )
            {
                return;
            }

            GetStateExFunction = (GetStateExDelegate)GetDelegateByOrAddress( StringResolver.ResolveString( -1973087040 ), typeof( GetStateExDelegate ) );
            // The state function is looked up by ordinal 100 first. The named export is used only
            // when that lookup yields null.
            GetStateFunction = (GetStateDelegate)GetDelegateByOrAddress( (ushort)100, typeof( GetStateDelegate ) ) ??
                               (GetStateDelegate)GetDelegateByOrAddress( StringResolver.ResolveString( -1973087004 ), typeof( GetStateDelegate ) );
            SetVibrationFunction = (SetVibrationDelegate)GetDelegateByOrAddress( StringResolver.ResolveString( -1973086991 ), typeof( SetVibrationDelegate ) );
        }

        /// <summary>
        /// Looks up a symbol in the native module by ordinal.
        /// </summary>
        private Delegate GetDelegateByOrAddress( ushort address, Type delegateType )
        {
            // The ordinal is passed as an integer inside the pointer argument instead of as a
            // string name.
            nint proc = NativeDisplay.GetProcAddress( nativeLib, (IntPtr)(int)address );
            if ( proc != IntPtr.Zero )
            {
                // Any non-zero address is wrapped as a delegate of delegateType. A zero address
                // returns null, which the callers check.
                return Marshal.GetDelegateForFunctionPointer( proc, delegateType );
            }

            return null;
        }

        /// <summary>
        /// Looks up a symbol in the native module by name.
        /// </summary>
        private Delegate GetDelegateByOrAddress( string name, Type delegateType )
        {
            nint proc = NativeDisplay.GetProcAddress( nativeLib, name );
            if ( proc != IntPtr.Zero )
            {
                return Marshal.GetDelegateForFunctionPointer( proc, delegateType );
            }

            return null;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            InternalDispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Performs disposal.
        /// </summary>
        private void InternalDispose( bool disposing )
        {
            // nativeLib is zeroed after freeing, so a second Dispose call skips FreeLibrary.
            if ( disposing && nativeLib != IntPtr.Zero )
            {
                NativeDisplay.FreeLibrary( nativeLib );
                nativeLib = IntPtr.Zero;
            }
        }

        [SuppressUnmanagedCodeSecurity]
        internal delegate ResultCode SetVibrationDelegate( ControllerIndex user, ref VibrationData vibration );

        [SuppressUnmanagedCodeSecurity]
        internal delegate ResultCode GetStateDelegate( ControllerIndex user, out StateReport state );

        [SuppressUnmanagedCodeSecurity]
        internal delegate ResultCode GetStateExDelegate( ControllerIndex user, ReservedFlags flags, out DeviceCapabilities capabilities );
    }

    /// <summary>
    /// The layout must match what the native state function writes. Only Gamepad is read here.
    /// </summary>
    private struct StateReport
    {
        public int PacketNumber;
        public GamepadData Gamepad;
    }

    private struct BatteryInfo
    {
        public BatteryKind Kind;
        public BatteryLevel Level;
    }

    /// <summary>
    /// Mirrors the native capability structure field by field. GetItem reads only its Gamepad part.
    /// </summary>
    private struct DeviceCapabilities
    {
        public DeviceCategory Category;
        public DeviceSubCategory SubCategory;
        public short Flags;
        public GamepadData Gamepad;
        public VibrationData Vibration;
    }

    /// <summary>
    /// GetPoint and CountAxes read these fields directly. Their order and types must match the
    /// native layout, or the sticks, triggers and buttons come back misaligned.
    /// </summary>
    private struct GamepadData
    {
        public GamepadButtons Buttons;
        public byte LeftTrigger;
        public byte RightTrigger;
        public short ThumbLeftX;
        public short ThumbLeftY;
        public short ThumbRightX;
        public short ThumbRightY;
    }
    #endregion
}
