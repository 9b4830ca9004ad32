using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.NamingInfo;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Engine.Domain.Navigation;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Keeps the layer names, the current layer, the current position and the
/// naming settings of the project items.
/// </summary>
internal sealed class LayerNameRegistry : IPositionProvider, IListSelection, IHorizontalSystemSource, ICoordinateSystemSink,
                                          ITextFormatter, IHorizontalSystemProvider, IProjectSettingsSink, IProjectNamingSettings
{
    // *********************************************************************
    // Private data
    // *********************************************************************
    private const int NO_LAYER_HANDLE = -1;
    private const int FIRST_VALID_LAYER_HANDLE = 0;

    private readonly IMaterialNotifier m_materialNotifier;
    private readonly IFlushable m_flushable;
    private readonly IUndoManager m_undoManager;
    private readonly IDocumentModel m_documentModel;
    private readonly ICoordinateSystemTarget m_coordinateSystemTarget;

    private Position m_curPosition;
    private int m_curLayerHandle;
    private int m_nextLayerHandle;
    private readonly Dictionary<int, string> m_layerNamesByHandle;
    private Dictionary<ProjectItemType, NamingInfo> m_projectItemNamingInfos;
    private bool m_useLayers;
    private readonly ISubject<ObservableBoolean> m_layerNamesChanges = new Subject<ObservableBoolean>();
    private readonly Subject<bool> m_dirtyChanges = new Subject<bool>();
    private readonly ISubject<int> m_currentLayerHandleChanges = new Subject<int>();

    private readonly IObservable<ObservableBoolean> m_publicLayerNamesChanges;
    private readonly IObservable<bool> m_publicDirtyChanges;
    private readonly IObservable<int> m_publicCurrentLayerHandleChanges;



    // *********************************************************************
    // Construction
    // *********************************************************************
    public LayerNameRegistry(IMaterialNotifier a_materialNotifier, IFlushable a_flushable,
                             IUndoManager a_undoManager,
                             IDocumentModel a_documentModel, ICoordinateSystemTarget a_coordinateSystemTarget)
    {
        m_materialNotifier = a_materialNotifier;
        m_flushable = a_flushable;
        m_undoManager = a_undoManager;
        m_documentModel = a_documentModel;
        m_coordinateSystemTarget = a_coordinateSystemTarget;

        m_layerNamesByHandle = new Dictionary<int, string>();
        CreateNewLayerNamesDictionary();

        m_publicLayerNamesChanges = m_layerNamesChanges;
        m_publicDirtyChanges = m_dirtyChanges;
        // DistinctUntilChanged keeps repeated identical handles, such as a redo to the same value,
        // from notifying subscribers twice.
        m_publicCurrentLayerHandleChanges = m_currentLayerHandleChanges.DistinctUntilChanged();
    }



    // *********************************************************************
    // Implementing interface IHorizontalSystemSource
    // *********************************************************************
    public IObservable<HorizontalCoordinateSystem> ObserveHorizontalSystem()
    {
        // A null compound system maps to a null horizontal system instead of throwing.
        return m_documentModel.ForCoordinateSystemChanged()
                              .Select(a_compoundCs => (a_compoundCs == null) ? null : a_compoundCs.HorizontalCs);
    }



    // *********************************************************************
    // Implementing interface IProjectNamingSettings
    // *********************************************************************
    public IObservable<bool> ObserveDirty()
    {
        return m_publicDirtyChanges;
    }



    // *********************************************************************
    // Implementing interface IListSelection
    // *********************************************************************
    int IListSelection.GetSelectedCount()
    {
        return m_curLayerHandle;
    }



    IObservable<ObservableBoolean> IListSelection.SelectionChanges()
    {
        return ReallyLayerNamesChanges();
    }



    IObservable<int> IListSelection.IndexChanges()
    {
        return ReallyCurrentLayerHandleChanges();
    }



    bool IListSelection.HasSelection()
    {
        return m_useLayers;
    }



    // *********************************************************************
    // Implementing interface IPositionProvider
    // *********************************************************************
    Position IPositionProvider.GetPosition()
    {
        return m_curPosition;
    }



    void IPositionProvider.SetPosition(Position a_value)
    {
        // Reference comparison means an equal but distinct Position object still counts as a
        // change and triggers a flush.
        if (!ReferenceEquals(a_value, m_curPosition))
        {
            m_curPosition = a_value;
            m_flushable.Flush();
        }
    }



    // *********************************************************************
    // Implementing interface IHorizontalSystemProvider
    // *********************************************************************
    public HorizontalCoordinateSystem GetHorizontalSystem()
    {
        var compoundCs = m_documentModel.GetCoordinateSystem();
        return (compoundCs == null) ? null : compoundCs.HorizontalCs;
    }



    private IObservable<ObservableBoolean> ReallyLayerNamesChanges()
    {
        return m_publicLayerNamesChanges;
    }

    private IObservable<int> ReallyCurrentLayerHandleChanges()
    {
        return m_publicCurrentLayerHandleChanges;
    }



    // *********************************************************************
    // Implementing interface IProjectNamingSettings
    // *********************************************************************
    void IProjectNamingSettings.SetItemPrefix(ProjectItemType a_itemType, string a_value)
    {
        // Throws KeyNotFoundException if no rules are set for the item type.
        var projectItemNamingInfo = m_projectItemNamingInfos[a_itemType];
        if (projectItemNamingInfo.Descriptor != a_value)
        {
            projectItemNamingInfo.Descriptor = a_value;

            // Broadcast manually because we know its state has changed.
            m_dirtyChanges.OnNext(true);
            m_flushable.Flush();
        }
    }



    void IProjectNamingSettings.SetItemIndex(ProjectItemType a_itemType, int a_value)
    {
        var nameInfo = m_projectItemNamingInfos[a_itemType];
        if (nameInfo.Number != a_value)
        {
            nameInfo.Number = a_value;

            // Broadcast manually because we know its state has changed.
            m_dirtyChanges.OnNext(true);
            m_flushable.Flush();
        }
    }



    void IProjectNamingSettings.SetItemEnabled(ProjectItemType a_itemType, bool a_value)
    {
        var nameInfo = m_projectItemNamingInfos[a_itemType];
        if (nameInfo.UseNumber != a_value)
        {
            nameInfo.UseNumber = a_value;

            // Broadcast manually because we know its state has changed.
            m_dirtyChanges.OnNext(true);
            m_flushable.Flush();
        }
    }



    NamingInfo IProjectNamingSettings.GetNamingInfo(ProjectItemType a_itemType)
    {
        // Use a copy so that caller can't sneak around and change the contents.
        var nameInfo = m_projectItemNamingInfos[a_itemType];
        return new NamingInfo
        {
            Descriptor = nameInfo.Descriptor,
            Number = nameInfo.Number,
            UseNumber = nameInfo.UseNumber
        };
    }



    Dictionary<ProjectItemType, NamingInfo> IProjectNamingSettings.GetAllNamingInfo()
    {
        return GetProjectItemNamingInfosCopy(m_projectItemNamingInfos);
    }



    // *********************************************************************
    // Implementing interface IListSelection (layers)
    // *********************************************************************
    string IListSelection.GetNameAt(int a_layerHandle)
    {
        return GetLayerName(a_layerHandle);
    }



    bool IListSelection.IsSelectedAt(int a_layerHandle)
    {
        return m_layerNamesByHandle.ContainsKey(a_layerHandle);
    }



    bool IListSelection.HasName(string a_layerName)
    {
        return m_layerNamesByHandle.ContainsValue(a_layerName);
    }



    int? IListSelection.FindIndex(string a_layerName)
    {
        // Dictionary order is not defined, so with duplicate names the handle returned is
        // arbitrary. The naming rules above avoid such duplicates in names entered through
        // IndexOfName and SetNameAt.
        foreach (var item in m_layerNamesByHandle)
        {
            if (item.Value == a_layerName)
            {
                return item.Key;
            }
        }

        return null;
    }



    int IListSelection.GetFocusIndex()
    {
        // The "no layer" entry is created lazily on first request, under handle -1, outside the
        // numbered range that starts at 0, so it cannot collide with a user layer.
        if (!m_layerNamesByHandle.ContainsKey(NO_LAYER_HANDLE))
        {
            // This add is not registered with the undo manager, so undo never removes the "no
            // layer" entry.
            DoAddNewLayer(NO_LAYER_HANDLE, StringResources.NoLayer);
        }

        return NO_LAYER_HANDLE;
    }



    void IListSelection.SetFocusIndex(int a_layerHandle)
    {
        ActuallySetCurrentLayerHandle(a_layerHandle);
    }



    int IListSelection.IndexOfName(string a_layerName)
    {
        // The handle is taken and the counter advanced before the undo entry is registered, so
        // each call gets a fresh handle, even if the add is undone later. Handles therefore are
        // never reused after a reset.
        var layerHandle = m_nextLayerHandle;
        ++m_nextLayerHandle;
        var layerName = GetNonDuplicateLayerName(layerHandle, a_layerName);

        Func<Func<object>> doIt = DoAddNewLayer(layerHandle, layerName);
        m_undoManager.Record(doIt);
        return layerHandle;
    }



    void IListSelection.SetNameAt(int a_layerHandle, string a_newLayerName)
    {
        var newLayerName = GetNonDuplicateLayerName(a_layerHandle, a_newLayerName);
        Func<Func<object>> doIt = DoRenamingLayer(a_layerHandle, newLayerName);
        m_undoManager.Record(doIt);
    }



    void IListSelection.SelectAt(int a_layerHandle)
    {
        // Throws KeyNotFoundException for an unknown handle because the name is read before
        // deletion.
        Func<Func<object>> doIt = DoDeleteLayer(a_layerHandle, m_layerNamesByHandle[a_layerHandle]);
        m_undoManager.Record(doIt);
    }



    IList<int> IListSelection.GetSelectedIndices()
    {
        return m_layerNamesByHandle.Keys.ToList();
    }



    void IListSelection.SetMultiSelect(bool a_value)
    {
        Func<Func<object>> doIt = DoUseLayers(a_value);
        m_undoManager.Record(doIt);
    }



    // *********************************************************************
    // Implementing interface ITextFormatter
    // *********************************************************************
    void ITextFormatter.ResetFormat()
    {
        CreateNewLayerNamesDictionary();
        // The value -123 is outside both the numbered range and the "no layer" handle, so it
        // matches no layer after the reset. It is published so listeners drop their current
        // selection.
        m_curLayerHandle = -123;
        m_currentLayerHandleChanges.OnNext(m_curLayerHandle);
        m_coordinateSystemTarget.SetCoordinateSystem(null);
        // The naming infos are set to null here, and the naming getters and setters index that
        // dictionary, so they fail until SetNamingRules supplies a new set.
        ResetProjectItemNamingInfos();
        m_materialNotifier.Refresh();
    }



    string ITextFormatter.GetNameAt(int a_layerHandle)
    {
        return GetLayerName(a_layerHandle);
    }



    // *********************************************************************
    // Implementing interface IProjectSettingsSink
    // *********************************************************************
    void IProjectSettingsSink.SetCoordinateSystem(HorizontalCoordinateSystem a_value)
    {
        m_coordinateSystemTarget.SetCoordinateSystem(CoordinateSystemFacade.GetCompound(a_value, null));
    }



    void IProjectSettingsSink.SetNamingRules(Dictionary<ProjectItemType, NamingInfo> a_value)
    {
        // A null argument leaves the existing rules in place. Otherwise each entry is copied, so
        // later changes by the caller to the dictionary it passed in do not reach this registry.
        if (a_value != null)
        {
            m_projectItemNamingInfos = new Dictionary<ProjectItemType, NamingInfo>();
            foreach (var item in a_value)
            {
                m_projectItemNamingInfos.Add(item.Key, new NamingInfo
                {
                    Descriptor = item.Value.Descriptor,
                    Number = item.Value.Number,
                    UseNumber = item.Value.UseNumber,
                });
            }
        }
    }



    // *********************************************************************
    // Implementing interface ICoordinateSystemSink
    // *********************************************************************
    void ICoordinateSystemSink.SetCoordinateSystem2(HorizontalCoordinateSystem a_value)
    {
        SetCurrentHorizontalCs(a_value);
    }



    // *********************************************************************
    // Private stuff
    // *********************************************************************
    private static Dictionary<ProjectItemType, NamingInfo> GetProjectItemNamingInfosCopy(Dictionary<ProjectItemType, NamingInfo> a_namingInfos)
    {
        // Make a copy and return it.
        return a_namingInfos.ToDictionary(
                            entry => entry.Key,
                            entry => new NamingInfo
                            {
                                 Descriptor = entry.Value.Descriptor,  
                                 Number = entry.Value.Number,  
                                 UseNumber = entry.Value.UseNumber
                            });
    }



    /// <summary>
    /// Setting the current handle to its current value registers no undo entry.
    /// </summary>
    private void ActuallySetCurrentLayerHandle(int a_value)
    {
        if (a_value != m_curLayerHandle)
        {
            Func<Func<object>> doIt = DoActuallySetCurrentLayerHandle(a_value);
            m_undoManager.Record(doIt);
        }
    }



    /// <summary>
    /// Sets the compound coordinate system to match the specified horizontal coordinate system.
    /// </summary>
    /// <param name="value">The new horizontal coordinate system.</param>
    private void SetCurrentHorizontalCs(HorizontalCoordinateSystem value)
    {
        var currentCompoundCs = m_documentModel.GetCoordinateSystem();
        var curHorzCs = (currentCompoundCs == null) ? null : currentCompoundCs.HorizontalCs;
        // The flush happens only on a real change; setting the same horizontal system again does
        // nothing.
        if (curHorzCs != value)
        {
            // The new compound system pairs the horizontal system with an ellipsoidal height,
            // while SetCoordinateSystem passes null for the vertical part.
            m_coordinateSystemTarget.SetCoordinateSystem(CoordinateSystemFacade.WithEllipsoidalHeight(value));
            m_flushable.Flush();
        }
    }



    private string GetLayerName(int a_layerHandle)
    {
        return m_layerNamesByHandle[a_layerHandle];
    }



    private void ResetProjectItemNamingInfos()
    {
        m_projectItemNamingInfos = null;
    }



    /// <summary>
    /// Each Do* method applies a change and returns the action that reverses it; running that
    /// action returns the next reversal in turn, so undo and redo can alternate indefinitely.
    /// </summary>
    private Func<Func<object>> DoAddNewLayer(int a_layerHandle, string a_layerName)
    {
        // To be (auto.) undone
        m_layerNamesByHandle.Add(a_layerHandle, a_layerName);
        m_undoManager.AddVisitable(a_layerHandle, a_layerName);
        m_flushable.Flush();

        // To redo the action (if undone):
        return () => DoDeleteLayer(a_layerHandle, a_layerName);
    }



    private Func<Func<object>> DoDeleteLayer(int a_layerHandle, string a_layerName)
    {
        // Undo/redo recording is suspended here, so resetting the current layer from inside a
        // delete is not registered as a separate undoable step.
        using (m_undoManager.SuspendUndoRedo())
        {
            // A deleted layer must not stay current, so the current layer moves to the "no layer"
            // handle first. That handle has to be in the dictionary already, or the switch throws.
            if (m_curLayerHandle == a_layerHandle)
            {
                ActuallySetCurrentLayerHandle(NO_LAYER_HANDLE);
            }

            m_layerNamesByHandle.Remove(a_layerHandle);
            m_undoManager.WarningChanged(a_layerHandle, a_layerName);
            m_flushable.Flush();

            // To redo the action (if undone):
            return () => DoAddNewLayer(a_layerHandle, a_layerName);
        }
    }



    /// <summary>
    /// Throws if the handle is unknown, so the current layer always names an existing entry.
    /// </summary>
    private Func<Func<object>> DoActuallySetCurrentLayerHandle(int a_value)
    {
        var oldValue = m_curLayerHandle;
        if (!m_layerNamesByHandle.ContainsKey(a_value))
        {
            throw new ArgumentException(string.Format("layerHandle {0} does not exist", a_value));
        }

        m_curLayerHandle = a_value;
        m_currentLayerHandleChanges.OnNext(a_value);
        m_undoManager.AddVisitorTarget(a_value, m_layerNamesByHandle[a_value]);
        m_flushable.Flush();

        // The previous handle is captured before the change, so undo restores the exact prior
        // selection.
        return () => DoActuallySetCurrentLayerHandle(oldValue);
    }



    private Func<Func<object>> DoUseLayers(bool a_value)
    {
        var oldValue = m_useLayers;
        m_useLayers = a_value;

        m_undoManager.VisibilityChanged(a_value);
        m_flushable.Flush();

        return () => DoUseLayers(oldValue);
    }



    private Func<Func<object>> DoRenamingLayer(int a_layerHandle, string a_newLayerName)
    {
        // To be (auto.) undone
        var oldLayerName = m_layerNamesByHandle[a_layerHandle];
        m_layerNamesByHandle[a_layerHandle] = a_newLayerName;
        m_undoManager.AddLabeledNode(a_layerHandle, oldLayerName, a_newLayerName);
        m_flushable.Flush();

        // To redo the action (if undone):
        return () => DoRenamingLayer(a_layerHandle, oldLayerName);
    }



    /// <summary>
    /// The counter restarts at 0 after a clear, and subscribers are told that the whole list
    /// changed.
    /// </summary>
    private void CreateNewLayerNamesDictionary()
    {
        m_layerNamesByHandle.Clear();
        m_nextLayerHandle = FIRST_VALID_LAYER_HANDLE;
        m_layerNamesChanges.OnNext(ObservableBoolean.Default);
        m_flushable.Flush();
    }



    /// <summary>
    /// Returns the desired name if no other layer has it, ignoring case; otherwise appends one more
    /// than the highest number already used as a suffix on that name. Example: with "Road", "road2"
    /// and "Road7" present, asking for "ROAD" yields "ROAD8"; with only "Road" present it yields
    /// "Road1".
    /// </summary>
    private string GetNonDuplicateLayerName(int a_layerHandle, string a_ofDesiredLayerName)
    {
        string nonDuplicateLayerName;
        if (m_layerNamesByHandle.Values.All(x => !x.Equals(a_ofDesiredLayerName, StringComparison.InvariantCultureIgnoreCase)))
        {
            nonDuplicateLayerName = a_ofDesiredLayerName;
        }
        else
        {
            var layerNamingPattern = "^" + System.Text.RegularExpressions.Regex.Escape(a_ofDesiredLayerName) + "(\\d+)$";
            int maxLayerNumber = 0;
            foreach (var entry in m_layerNamesByHandle)
            {
                // The layer being renamed is left out of the suffix scan, but the duplicate check
                // above still counts it, so renaming a layer to its own name gives it a numbered
                // suffix.
                if (entry.Key != a_layerHandle)
                {
                    var match = System.Text.RegularExpressions.Regex.Match(entry.Value, layerNamingPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    if (match.Success)
                    {
                        // A suffix too large for an int makes Convert.ToInt32 throw an
                        // OverflowException, so a name with a very long digit run can stop layer
                        // creation.
                        var curLayerNumber = Convert.ToInt32(match.Groups[1].Value);
                        maxLayerNumber = Math.Max(maxLayerNumber, curLayerNumber);
                    }
                }
            }

            nonDuplicateLayerName = string.Format("{0}{1}", a_ofDesiredLayerName, maxLayerNumber + 1);
        }

        return nonDuplicateLayerName;
    }
}
