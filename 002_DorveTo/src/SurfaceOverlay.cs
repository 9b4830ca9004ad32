/*
 * Shows frames on a display through DRM: each frame's front buffer is locked, registered as a
 * framebuffer and shown with an event-driven page flip. Reset3 schedules a flip, and WaitForFlip
 * polls the card descriptor and dispatches DRM events until OnPageFlip clears the pending flag; it
 * then releases the old buffer and promotes the next one. OnChanged sets the CRTC directly with a
 * freshly locked buffer, and disposal puts back the CRTC's saved state. currentImage, nextImage
 * and flipPending are shared by these calls, so a new flip is scheduled only after the previous
 * one has completed.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class SurfaceOverlay : NativeResolver
{
    /// <summary>
    /// Kept in a static field so one delegate instance serves every image registered in
    /// GetFramebufferId and stays referenced for the life of the type.
    /// </summary>
    private static readonly NativeEnumCallback2 FramebufferReleaseCallback = new NativeEnumCallback2(DestroyFramebuffer);

    private NativeImage currentImage;
    private NativeImage nextImage;
    private int cardFd;
    private bool flipPending;
    private int opacity;
    private readonly nint pageFlipHandlerPointer;
    /// <summary>
    /// Only this delegate's function pointer reaches native event handling, so the field keeps the
    /// delegate referenced and the pointer stays valid.
    /// </summary>
    private readonly NativeCallback4 pageFlipHandler;

    public SurfaceOverlay(AssemblyInfo card, NativeHandleWrapper surface, IBinding binding, int width, int height, CommandOptions options)
        : base(card, (EglSurface)surface, binding, width, height, options)
    {
        // At least one buffer is required.
        if (card.GetBuffers() < 1)
            throw new ArgumentException();

        this.cardFd = surface.GetCount();
        this.pageFlipHandler = new NativeCallback4(this.OnPageFlip);
        this.pageFlipHandlerPointer = Marshal.GetFunctionPointerForDelegate(this.pageFlipHandler);
    }

    public override void Reset3()
    {
        base.Reset3();

        // If the last flip is still outstanding, block until it completes. If the wait ended
        // without the completion event (poll failure, error or hang-up), skip this frame rather
        // than queue a second flip.
        if (this.flipPending)
        {
            this.WaitForFlip(true);
            if (this.flipPending)
                return;
        }

        this.nextImage = this.LockFrontBuffer();
        var framebufferId = this.GetFramebufferId(this.nextImage);
        this.SchedulePageFlip(framebufferId);
    }

    public override void OnChanged(INativeHandleHolder holder)
    {
        // This runs even when no flip is pending. In that case WaitForFlip still releases
        // currentImage and moves nextImage into it, and the line below then overwrites it with a
        // new lock.
        this.WaitForFlip(true);
        base.Reset3();

        this.currentImage = this.LockFrontBuffer();
        var framebufferId = this.GetFramebufferId(this.currentImage);
        this.SetMode(framebufferId);
    }

    public override int Count() => this.opacity;

    /// <summary>
    /// Only 0 or 1 survive, so 5 becomes 1 and -3 becomes 0.
    /// </summary>
    public override void SetCount(int value) => this.opacity = CombinatoricsHelper.Clamp(value, 0, 1);

    private void WaitForFlip(bool block)
    {
        var pollInfo = default(NativeRegionInfo);
        pollInfo.Id = this.cardFd;
        pollInfo.StartPoint = MessageFlags.Input;

        var eventContext = default(MemoryBlock);
        eventContext.index = MemoryBlock.formatVersion;
        eventContext.length = this.pageFlipHandlerPointer;

        var timeout = block ? -1 : 0;
        while (this.flipPending)
        {
            // Returned events are cleared on each pass so flags from the previous poll are not
            // read again.
            pollInfo.EndPoint = default;
            // Gives up on a poll error, an error or hang-up on the descriptor, or no readable
            // input, leaving flipPending set for the caller to check.
            if (MessageLoop.Poll(ref pollInfo, 1, timeout) < 0
                || (pollInfo.EndPoint & (MessageFlags.Error | MessageFlags.HangUp)) != 0
                || (pollInfo.EndPoint & MessageFlags.Input) == 0)
            {
                break;
            }

            // The context carries OnPageFlip's function pointer, so a completed flip reaches
            // OnPageFlip, which clears flipPending and ends the loop.
            DrmNative.HandleDrmEvent(this.cardFd, ref eventContext);
        }

        // The previously shown buffer is released and the new one becomes current only once no
        // flip is outstanding.
        if (!this.flipPending)
        {
            var handle = this.DeviceConfig.GetHandle();
            DesktopApi.ReleaseBuffer(handle, this.currentImage);
            this.currentImage = this.nextImage;
        }
    }

    private void SchedulePageFlip(int framebufferId)
    {
        var wrapper = this.DeviceConfig as NativeHandleWrapper;
        if (wrapper == null)
            throw new InvalidOperationException();

        // flipPending is set only when the request succeeds; a failed request leaves it false, so
        // the next Reset3 will not wait.
        if (DrmNative.PageFlip(this.cardFd, wrapper.GetContext2().GetCrtcId(), framebufferId, OverlayFlag.Event, IntPtr.Zero) == 0)
            this.flipPending = true;
    }

    private unsafe void SetMode(int framebufferId)
    {
        var wrapper = this.DeviceConfig as NativeHandleWrapper;
        if (wrapper == null)
            throw new InvalidOperationException();

        // Points the CRTC at the new framebuffer at offset 0,0 on the single connector, using that
        // connector's modes.
        var modes = wrapper.GetContext2().GetConnector()->Modes;
        var connectorId = wrapper.GetContext2().GetConnector()->ConnectorId;
        var crtcId = wrapper.GetContext2().GetCrtcId();
        DrmNative.SetCrtc(this.cardFd, crtcId, framebufferId, 0, 0, &connectorId, 1, modes);
    }

    private NativeImage LockFrontBuffer()
    {
        var handle = this.DeviceConfig.GetHandle();
        return DesktopApi.LockFrontBuffer(handle);
    }

    private int GetFramebufferId(NativeImage image)
    {
        // Every failure path returns -1, and callers pass that value on unchanged to the flip or
        // mode set.
        if (image == NativeImage.Empty)
            return -1;

        var bufferHandle = image.GetIdValue();
        if (bufferHandle == 0)
            return -1;

        var width = image.Width;
        var height = image.Height;
        ColorChannels format = DisplayProvider.GetColor();
        var bitsPerPixel = format.GetBitsPerPixel();
        var depth = DisplayProvider.GetDepth();
        var stride = image.GetFlags();

        if (width != 0 && height != 0 && bitsPerPixel != 0)
        {
            if (DrmNative.AddFrameBuffer(this.cardFd, width, height, (byte)depth, (byte)bitsPerPixel, stride, bufferHandle, out var framebufferId) == 0)
            {
                // Stores the id and the shared release callback with the image, so
                // DestroyFramebuffer can remove the framebuffer later.
                image.Write(framebufferId, FramebufferReleaseCallback);
                return framebufferId;
            }
        }

        return -1;
    }

    private void OnPageFlip(int fd, int sequence, int seconds, int microseconds, nint userData)
    {
        this.flipPending = false;
    }

    private static void DestroyFramebuffer(NativeImage image, IntPtr userData)
    {
        var device = image.Duplicate();
        var framebufferId = userData.ToInt32();
        // An id of 0 means there is no framebuffer to remove.
        if (framebufferId != 0)
            DrmNative.RemoveFrameBuffer(DesktopApi.GetDeviceFd(device), framebufferId);
    }

    protected override unsafe void Dispose2(bool disposing)
    {
        // Only when disposing managed state: restores the CRTC's saved buffer, position and
        // original mode on the connector, replacing what SetMode and the flips applied.
        if (disposing && this.DeviceConfig is NativeHandleWrapper wrapper)
        {
            var connectorId = wrapper.GetContext2().GetConnector()->ConnectorId;
            var mode = wrapper.GetContext2().OriginalMode;
            var crtc = wrapper.GetContext2().GetCrtc();
            DrmNative.SetCrtc(this.cardFd, crtc->CrtcId, crtc->BufferId, crtc->X, crtc->Y, &connectorId, 1, &mode);
        }

        base.Dispose2(disposing);
    }
}
