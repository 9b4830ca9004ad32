using System;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Globalization;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

sealed class ConfigSnapshot {
  public ConfigSnapshot(bool enabled, string label, bool isHidden, object tag, int priority) {
    this.enabled = enabled;
    this.label = label;
    this.isHidden = isHidden;
    this.tag = tag;
    this.priority = priority;
  }

  public bool GetEnabled() { return enabled; }
  public string GetLabel() { return label; }
  public bool GetIsHidden() { return isHidden; }
  public object GetTag() { return tag; }
  public int GetPriority() { return priority; }

  readonly bool enabled;
  readonly string label;
  readonly bool isHidden;
  readonly object tag;
  readonly int priority;
}

static partial class DynamicExtensions {
  public static IEnumerable<string> ListDynamicMembers(this IDynamicMetaObjectProvider value) {
    return value.GetMetaObject(Expression.Constant(value)).GetDynamicMemberNames();
  }

  internal static partial class DynamicBinderFactory {
    static object getArgumentInfo;
    static object setArgumentInfo;

    static BinderInvoker<object, object> getMemberFactory;
    static BinderInvoker<object, object> setMemberFactory;

    static bool initialized = false;

    /// <summary>
    /// Runs the setup once, lazily. There is no lock, so concurrent first callers may both run it,
    /// which only repeats the same work.
    /// </summary>
    static void EnsureInitialized() {
      if (!initialized) {
        // Fails early with a formatted message when the required type cannot be loaded, rather
        // than failing later on a null type.
        if (System.Type.GetType(StringResolver.ResolveString(-1973196393), false) == null)
          throw new System.InvalidOperationException(MessageFormatter.FormatWith(StringResolver.ResolveString(-1973196524), CultureInfo.InvariantCulture, StringResolver.ResolveString(-1973196393)));
        // Get binders carry one argument-info entry and set binders two, one per element of the
        // given array.
        getArgumentInfo = CreateArgumentInfoArray(new int[1]);
        setArgumentInfo = CreateArgumentInfoArray(new int[] { 0, 3 });

        LoadFactoryMethods();
        initialized = true;
      }
    }
    /// <summary>
    /// Fills the two invokers from the get-member and set-member factory methods of the binder
    /// type that EnsureInitialized checked for.
    /// </summary>
    static void LoadFactoryMethods() {
      var binderType = System.Type.GetType(StringResolver.ResolveString(-1973196393), true);
      MemberAccessorFactory accessorFactory = ConverterFactory.CreatePlatformAdapter();
      getMemberFactory = accessorFactory.CreateMethodInvoker<object>(binderType.GetMethod("GetMember"));
      setMemberFactory = accessorFactory.CreateMethodInvoker<object>(binderType.GetMethod("SetMember"));
    }

    /// <summary>
    /// Builds a typed array holding one info item per element of v.
    /// </summary>
    static object CreateArgumentInfoArray(int[] v) {
      var callInfoType = System.Type.GetType(StringResolver.ResolveString(-1973196148));
      var infoArgumentType = System.Type.GetType(StringResolver.ResolveString(-1973196271));

      var callInfoItemsObj = Array.CreateInstance(callInfoType, v.Length);
      for (var i = 0; i < v.Length; i++) {
        var infoArgument = callInfoType.GetMethod(StringResolver.ResolveString(-1973196772), new Type[] { infoArgumentType, typeof(string) })
          .Invoke(null, new object[] { 0, null });

        callInfoItemsObj.SetValue(infoArgument, i);
      }
      return callInfoItemsObj;
    }

    /// <summary>
    /// Both factories need EnsureInitialized first, because the argument-info arrays and invokers
    /// are filled there.
    /// </summary>
    public static System.Runtime.CompilerServices.CallSiteBinder CreateGetBinder(
      string name, System.Type arg0) {
      EnsureInitialized();
      return (System.Runtime.CompilerServices.CallSiteBinder)
        getMemberFactory.Invoke(
          null, new object[] { 0, name, arg0, getArgumentInfo }
        );
    }

    public static System.Runtime.CompilerServices.CallSiteBinder CreateSetBinder(string name, System.Type arg0) {
      EnsureInitialized();
      return (System.Runtime.CompilerServices.CallSiteBinder)
        setMemberFactory.Invoke(
          null, new object[] { 0, name, arg0, setArgumentInfo }
        );
    }
  }
}

[StructLayout(LayoutKind.Sequential)]
sealed class NativeHeader2 {
  /// <summary>
  /// Size holds the marshalled size of the whole class, computed for each instance.
  /// </summary>
  internal int Size = Marshal.SizeOf(typeof(NativeHeader2));
  internal NativeBlock block;
  /// <summary>
  /// All three views sit at offset 0, so writing one overwrites the others. The union is as large
  /// as its largest view.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  internal struct NativeUnion {
    [FieldOffset(0)] internal PointState FirstView;
    [FieldOffset(0)] internal NativeGridInfo SecondView;
    [FieldOffset(0)] internal DateParts ThirdView;
  };
  internal NativeUnion payload;
  public NativeHeader2() { }
};

sealed class VisibilityAdapter : IVisibleElement, IFlagProvider2 {
  public VisibilityAdapter(IRenderable drawing, ReadOnlyFrameList visibility) {
    renderable = drawing;
    SetPresenter(visibility);
  }

  public IRenderable GetContext() { return renderable; }
  public ReadOnlyFrameList GetPresenter() { return frames; }
  public void SetPresenter(ReadOnlyFrameList visibility) {
    frames = visibility;
  }

  /// <summary>
  /// Visibility comes from the wrapped renderable, not from the frames list.
  /// </summary>
  public bool IsVisible {
    get {
      return GetContext().IsVisible;
    }
  }
  [System.Runtime.CompilerServices.SpecialName]
  public bool IsEnabled() {
    return false;
  }

  readonly IRenderable renderable;
  ReadOnlyFrameList frames;
}

sealed class ConditionalRouter : IEnabledSink, IRenderer {
  public ConditionalRouter(
    CalibrationModel mapDrawTask,
    IEditSession mapRenderEngine,
    IFlushable2 mapRenderEngineVectorGl,
    IHistoryBuffer mapCoreEngine) {
    calibration = mapDrawTask;
    editSession = mapRenderEngine;
    flushable = mapRenderEngineVectorGl;
    history = mapCoreEngine;
  }

  /// <summary>
  /// The flag picks the backend for every later call. Turning it on flushes the alternate backend,
  /// and turning it off repaints the calibration model.
  /// </summary>
  void IEnabledSink.SetEnabled(bool forAzureMap) {
    useAlternate = forAzureMap;
    if (useAlternate)
      flushable.Flush();
    else calibration.Repaint();
  }

  bool IRenderer.IsReady() {
    return useAlternate
      ? history.HasChanges()
      : editSession.HasChanges();
  }
  /// <summary>
  /// The frame is built for and registered with the backend selected now. DrawFrame casts it back
  /// to that backend's type, so if the flag changes between the two calls the cast throws
  /// InvalidCastException.
  /// </summary>
  IdleMessage IRenderer.CreateFrame(
    int numberOfPt, float[] sourceX, byte[] pointSize, float[] alignedZ, float[] pinPointerSize,
    Vector34 imageNWTile, Vector34 imageNETile, Vector34 imageSWTile, Vector34 imageSETile, bool applyAlignment) {
    if (useAlternate) {
      var geo = new AlternateBatch(numberOfPt, sourceX, pointSize, alignedZ, pinPointerSize,
      imageNWTile, imageNETile, imageSWTile, imageSETile, applyAlignment);
      history.AddItem(geo);
      return geo;
    } else {
      var geo = new SurveyCalculation(numberOfPt, sourceX, pointSize, alignedZ, pinPointerSize,
      imageNWTile, imageNETile, imageSWTile, imageSETile, applyAlignment);
      editSession.Add(geo);
      return geo;
    }
  }
  void IRenderer.DrawFrame(IdleMessage frame) {
    if (useAlternate)
      history.RemoveItem((AlternateBatch)(object)frame);
    else editSession.Remove((SurveyCalculation)(object)frame);
  }
  void IRenderer.SetViewport(int actId, int dataId) {
    if (useAlternate)
      history.MoveSelection(actId, dataId);
    else editSession.Move(actId, dataId);
  }
  void IRenderer.Clear() {
    if (useAlternate)
      history.Undo();
    else editSession.Commit();
  }
  void IRenderer.Present() {
    if (useAlternate)
      history.Redo();
    else editSession.Rollback();
  }
  void IRenderer.Resize(int dataId, int lineDataId) {
    if (useAlternate)
      history.ResizeTo(dataId, lineDataId);
    else editSession.Resize(dataId, lineDataId);
  }

  readonly CalibrationModel calibration;
  readonly IEditSession editSession;
  readonly IFlushable2 flushable;
  readonly IHistoryBuffer history;

  bool useAlternate;
}

sealed class LayerRecord : NodeBase {
  /// <summary>
  /// Every record passes through this constructor, so the fixed value is set before any other
  /// field.
  /// </summary>
  internal LayerRecord() {
    SetKind(StringResolver.ResolveString(-1973313501));
  }
  internal LayerRecord(string key, string lat, string lon, string altitude, string remoteName, string remoteId) : this() {
    SetLatitude(lat);
    SetKey(key);
    SetLongitude(lon);
    SetAltitude(altitude);
    SetTitle(remoteName);
    SetRemoteId(remoteId);
  }

  public string GetTitle() { return title; }
  public void SetTitle(string value) {
    title = value;
  }
  internal string GetSource() { return source; }
  internal void SetSource(string value) {
    source = value;
  }
  public bool HasTitle() { return !string.IsNullOrEmpty(GetTitle()); }
  internal AuthorityCode ToDescriptor() {
    return new AuthorityCode(this.GetKey(), this.GetLatitude(), this.GetRemoteId(), this.GetTitle());
  }
  /// <summary>
  /// Null, empty or whitespace text yields null instead of throwing.
  /// </summary>
  internal static LayerRecord Parse(string value) {
    if (string.IsNullOrWhiteSpace(value))
      return null;

    return FromNode(JObject.Parse(value));
  }
  internal static LayerRecord FromNode(JObject json) {
    LayerRecord gotStation = new LayerRecord();
    // Title and source are read under the same keys BuildNode writes, so a round trip keeps both.
    gotStation.SetTitle(DictionaryHelpers.GetString(json, StringResolver.ResolveString(-1973312867)));
    gotStation.SetSource(DictionaryHelpers.GetString(json, StringResolver.ResolveString(-1973313178)));
    gotStation.ReadNode(json);

    return gotStation;
  }
  /// <summary>
  /// Base fields come first, then title and source are added to the same bag.
  /// </summary>
  internal override JObject BuildNode() {
    var json = base.BuildNode();
    ApplyFilter(json, StringResolver.ResolveString(-1973312867), (JToken)this.GetTitle());
    ApplyFilter(json, StringResolver.ResolveString(-1973313178), (JToken)this.GetSource());
    return json;
  }
  internal string ToXmlString() {
    return BuildNode().ToString();
  }

  string title;

  string source;
}

static class GridCache {
  private readonly static object floatLock = new object();
  private readonly static object colorLock = new object();

  /// <summary>
  /// Square grids come from a cache and non-square ones are filled fresh. Either way the caller
  /// gets its own array.
  /// </summary>
  public static float[,] CreateFloatGrid(float value, int col, int row) {
    if (col == row)
      return GetCachedFloatGrid(value, col); // faster

    return FillFloatGrid(value, col, row);
  }
  public static DorveTo.Core.Common.Toolkit.Color.Color[,] CreateColorGrid(DorveTo.Core.Common.Toolkit.Color.Color value, int col, int row) {
    if (col == row)
      return GetCachedColorGrid(value, col); // faster

    return FillColorGrid(value, col, row);
  }

  static float[,] FillFloatGrid(float value, int col, int row) {
    // Dimensions are [col, row]. A zero size gives an empty array, and a negative one throws
    // OverflowException.
    var result = new float[col, row];
    for (var x = 0; x < col; x++)
      for (var y = 0; y < row; y++)
        result[x, y] = value;

    return result;
  }
  static float[,] GetCachedFloatGrid(float value, int number) {
    lock (floatLock) {
      // Created inside the lock, so two threads cannot each build a dictionary.
      if (floatCache == null) floatCache = new Dictionary<Tuple<float, int>, float[,]>();
      var key = new Tuple<float, int>(value, number);
      if (!floatCache.ContainsKey(key)) {
        // Going over 20 entries empties the whole cache rather than evicting one, so at most 21
        // grids stay held.
        if (floatCache.Count > 20)
          floatCache.Clear();
        floatCache.Add(key, FillFloatGrid(value, number, number));
      }

      // Hands out a copy so callers can write into the grid without changing the cached one.
      return (float[,])floatCache[key].Clone();
    }
  }

  static DorveTo.Core.Common.Toolkit.Color.Color[,] FillColorGrid(DorveTo.Core.Common.Toolkit.Color.Color value, int col, int row) {
    var result = new DorveTo.Core.Common.Toolkit.Color.Color[col, row];
    for (var x = 0; x < col; x++)
      for (var y = 0; y < row; y++)
        result[x, y] = value;

    return result;
  }
  static DorveTo.Core.Common.Toolkit.Color.Color[,] GetCachedColorGrid(DorveTo.Core.Common.Toolkit.Color.Color value, int number) {
    lock (colorLock) {
      if (colorCache == null) colorCache = new Dictionary<Tuple<DorveTo.Core.Common.Toolkit.Color.Color, int>, DorveTo.Core.Common.Toolkit.Color.Color[,]>();
      var key = new Tuple<DorveTo.Core.Common.Toolkit.Color.Color, int>(value, number);
      if (!colorCache.ContainsKey(key)) {
        // Same limit as the float cache: past 20 entries the cache is cleared and refilled from
        // this key.
        if (colorCache.Count > 20)
          colorCache.Clear();
        colorCache.Add(key, FillColorGrid(value, number, number));
      }

      // A copy again, so that edits by one caller never reach another caller sharing the same
      // value and size.
      return (DorveTo.Core.Common.Toolkit.Color.Color[,])colorCache[key].Clone();
    }
  }

  static System.Collections.Generic.Dictionary<Tuple<float, int>, float[,]> floatCache;
  static System.Collections.Generic.Dictionary<Tuple<DorveTo.Core.Common.Toolkit.Color.Color, int>, DorveTo.Core.Common.Toolkit.Color.Color[,]> colorCache;
}
