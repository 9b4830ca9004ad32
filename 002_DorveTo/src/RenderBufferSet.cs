/// <summary>
/// Packs the visible VisibilityState items into five GL array buffers that hold positions, colours,
/// layers, opacities and flags, and rebuilds them lazily. Add, Remove and every change an item
/// reports only set a dirty flag. Each getter that returns a buffer name or the capacity first runs
/// UpdateBuffers, which creates the buffers on first use and re-uploads all five when dirty. The
/// same file also saves a copy of the current identity settings, exposes a text shape's document
/// name through TextBoxWrapper, and forwards MessageHandlerBase.Dispatch to a subclass hook.
/// </summary>
internal sealed class RenderBufferSet : IIndexedCollection, System.IDisposable {
    /// <summary>
    /// Being a set, it keeps one entry per item even if Add is called twice.
    /// </summary>
    private readonly System.Collections.Generic.HashSet<VisibilityState> items;
    /// <summary>
    /// The GL buffer names are valid only once buffersCreated is true.
    /// </summary>
    private int positionBuffer;
    private int colorBuffer;
    private int layerBuffer;
    private int opacityBuffer;
    private int flagBuffer;
    /// <summary>
    /// Starts true so that the first getter call uploads data.
    /// </summary>
    private bool isDirty;
    /// <summary>
    /// Number of visible items at the last upload, which can be below items.Count.
    /// </summary>
    private int vertexCount;
    private bool buffersCreated;

    public RenderBufferSet() {
        items = new System.Collections.Generic.HashSet<VisibilityState>();
        isDirty = true;
        vertexCount = 0;
        buffersCreated = false;
    }

    int IIndexedCollection.Count {
        get {
            return items.Count;
        }
    }

    int IIndexedCollection.GetCapacity() {
        UpdateBuffers();
        return vertexCount;
    }

    void IIndexedCollection.Add(VisibilityState item) {
        items.Add(item);
        // Every change just marks the set dirty; adding the same item again adds another
        // subscription.
        System.ObservableExtensions.Subscribe<bool>(item.GetChanges(), new System.Action<bool>((bool changed) => {
            MarkDirty();
        }));
        MarkDirty();
    }

    void IIndexedCollection.Remove(VisibilityState item) {
        items.Remove(item);
        MarkDirty();
    }

    /// <summary>
    /// The getters are mapped one to one: IndexOf returns positions, GetFirstIndex colours,
    /// GetLastIndex layers, GetNextIndex opacities and GetPrevIndex flags.
    /// </summary>
    int IIndexedCollection.IndexOf() {
        UpdateBuffers();
        return positionBuffer;
    }

    int IIndexedCollection.GetFirstIndex() {
        UpdateBuffers();
        return colorBuffer;
    }

    int IIndexedCollection.GetLastIndex() {
        UpdateBuffers();
        return layerBuffer;
    }

    int IIndexedCollection.GetNextIndex() {
        UpdateBuffers();
        return opacityBuffer;
    }

    int IIndexedCollection.GetPrevIndex() {
        UpdateBuffers();
        return flagBuffer;
    }

    void System.IDisposable.Dispose() {
        // If no getter ever ran, no buffers exist and there is nothing to delete.
        if (buffersCreated) {
            GlApi.DeleteBuffer(positionBuffer);
            GlApi.DeleteBuffer(colorBuffer);
            GlApi.DeleteBuffer(layerBuffer);
            GlApi.DeleteBuffer(opacityBuffer);
            GlApi.DeleteBuffer(flagBuffer);
        }
    }

    private void UpdateBuffers() {
        if (isDirty) {
            if (!buffersCreated) {
                positionBuffer = GlApi.GenBuffer();
                colorBuffer = GlApi.GenBuffer();
                layerBuffer = GlApi.GenBuffer();
                opacityBuffer = GlApi.GenBuffer();
                flagBuffer = GlApi.GenBuffer();
                buffersCreated = true;
            }
            // Capacities are sized for all items, but hidden items are skipped, so the lists can
            // end up shorter.
            System.Collections.Generic.List<float> positions = new System.Collections.Generic.List<float>(items.Count * 3);
            System.Collections.Generic.List<byte> colors = new System.Collections.Generic.List<byte>(items.Count * 3);
            System.Collections.Generic.List<byte> layers = new System.Collections.Generic.List<byte>(items.Count);
            System.Collections.Generic.List<float> opacities = new System.Collections.Generic.List<float>(items.Count);
            System.Collections.Generic.List<byte> flags = new System.Collections.Generic.List<byte>(items.Count);
            foreach (VisibilityState item in items) {
                if (item.IsVisible) {
                    // Each visible item gives three floats in the order X, width, Y; whatever
                    // reads this buffer must use that layout.
                    positions.Add(item.GetAnchor().X);
                    positions.Add(item.GetWidth());
                    positions.Add(item.GetAnchor().Y);
                    colors.Add(item.GetColor().Red);
                    colors.Add(item.GetColor().Green);
                    colors.Add(item.GetColor().Blue);
                    layers.Add(item.GetLayer());
                    opacities.Add(item.GetOpacity());
                    // A locked item adds 100 and a highlighted one adds 10, so both give 110 and
                    // neither gives 0.
                    byte flag = 0;
                    if (item.GetIsLocked()) {
                        flag += 100;
                    }
                    if (item.GetIsHighlighted()) {
                        flag += 10;
                    }
                    flags.Add(flag);
                }
            }
            float[] positionData = positions.ToArray();
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, positionBuffer);
            // Float buffers are sized at 4 bytes per value; the byte buffers use the array length
            // directly.
            GlApi.BufferData<float>(BufferTarget.ArrayBuffer, positionData.Length * 4, positionData, BufferUsage.StaticDraw);
            byte[] colorData = colors.ToArray();
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, colorBuffer);
            GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, colorData.Length, colorData, BufferUsage.StaticDraw);
            byte[] layerData = layers.ToArray();
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, layerBuffer);
            GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, layerData.Length, layerData, BufferUsage.StaticDraw);
            float[] opacityData = opacities.ToArray();
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, opacityBuffer);
            GlApi.BufferData<float>(BufferTarget.ArrayBuffer, opacityData.Length * 4, opacityData, BufferUsage.StaticDraw);
            byte[] flagData = flags.ToArray();
            GlApi.BindBuffer(BufferTarget.ArrayBuffer, flagBuffer);
            GlApi.BufferData<byte>(BufferTarget.ArrayBuffer, flagData.Length, flagData, BufferUsage.StaticDraw);
            // There is one layer byte per visible item, so this equals the visible count.
            vertexCount = layerData.Length;
            isDirty = false;
        }
    }

    private void MarkDirty() {
        isDirty = true;
    }
}

internal sealed partial class IdentitySettingsStore : IdentitySettingsClient, IIdentityProvider {
    private DorveTo.Core.Dto.IdentitySetting.IdentitySettingRootDto currentSettings;

    protected override string GetSettingsPath() {
        return PathProvider.GetCacheFilePath();
    }

    DorveTo.Core.Dto.IdentitySetting.IIdentitySettingRoot IIdentityProvider.GetIdentitySetting(System.Guid identityId) {
        return LoadIdentitySetting(identityId);
    }

    void IIdentityProvider.SaveCurrent() {
        // Nothing is saved while there are no current settings.
        if (currentSettings != null) {
            // New DTOs are built, so the saved object shares no setting instances with
            // currentSettings.
            DorveTo.Core.Dto.IdentitySetting.IdentitySettingRootDto copy = new DorveTo.Core.Dto.IdentitySetting.IdentitySettingRootDto(){IdentityId = currentSettings.IdentityId};
            System.Collections.Generic.List<DorveTo.Core.Dto.IdentitySetting.IdentitySettingDto> settings = currentSettings.Settings;
            copy.Settings = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(settings, (DorveTo.Core.Dto.IdentitySetting.IdentitySettingDto setting) => new DorveTo.Core.Dto.IdentitySetting.IdentitySettingDto() {
                LastUpdatedUtc = setting.LastUpdatedUtc,
                Name = setting.Name,
                Value = setting.Value
            }));
            SaveIdentitySetting(copy);
        }
    }

    private static System.Security.SecureString LoadSecureString() {
        return (System.Security.SecureString)ResourceLoader.CreateReader().Deserialize(ResourceLoader.GetResourceStream(), "", null);
    }
}

internal sealed class TextBoxWrapper : ChildItem, IFlagProvider2 {
    private readonly ITextShape textShape;

    public TextBoxWrapper(ITextShape textShape) {
        this.textShape = textShape;
    }

    public bool IsEnabled() {
        // Always false, whatever the wrapped shape holds.
        return false;
    }

    public ITextShape GetTextSource() {
        return textShape;
    }

    public string Text {
        get {
            // Text comes from the shape's document name, looked up on every read.
            return GetTextSource().GetDocumentName();
        }
    }
}

[System.Serializable]
internal abstract class MessageHandlerBase {
    protected abstract void OnDispatch(ReportSink sink);

    /// <summary>
    /// Passes the sink straight to the subclass's OnDispatch.
    /// </summary>
    public void Dispatch(ReportSink sink) {
        OnDispatch(sink);
    }
}
