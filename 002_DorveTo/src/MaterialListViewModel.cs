using PostSharp.Patterns.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Material;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// 材料列表视图模型
/// </summary>
internal sealed class MaterialListViewModel : IMaterialStore, IStyleStreams
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IMaterialPalette _materialService;
    private readonly IObservableList _items;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemCollection3 _itemCollection;
    private readonly IDataProvider _dataProvider;

    /// <summary>
    /// 材料下拉菜单项
    /// </summary>
    private readonly IObservable<IReadOnlyList<KeyValuePair<int, string>>> _comboBoxItems;

    /// <summary>
    /// 材料集，用以订阅更新
    /// </summary>
    private readonly IObservable<IReadOnlyList<KeyValuePair<int, Material>>> _comboBoxItemsSubscriptor;

    /// <summary>
    /// 活动材料
    /// </summary>
    private readonly IObservable<int> _activeMaterial;

    /// <summary>
    /// 活动材料颜色
    /// </summary>
    private readonly IObservable<Color> _activeMaterialColor;

    /// <summary>
    /// 活动材料名称
    /// </summary>
    private readonly IObservable<string> _activeMaterialName;

    /// <summary>
    /// 是否有选中材料
    /// </summary>
    private readonly IObservable<bool> _hasSelection;

    /// <summary>
    /// 材料集，用以推送更新
    /// </summary>
    private readonly Subject<IReadOnlyList<KeyValuePair<int, Material>>> _comboBoxItemsSubject;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="unitSettings">单位设置</param>
    /// <param name="measurementSystemSource">单位集来源</param>
    /// <param name="materialService">材料服务</param>
    /// <param name="items">列表项</param>
    /// <param name="styleWriter">样式写入器</param>
    /// <param name="itemCollection">项集合</param>
    /// <param name="dataProvider">数据提供者</param>
    public MaterialListViewModel(IUnitSettings2 unitSettings,
        IMeasurementSystemSource measurementSystemSource,
        IMaterialPalette materialService,
        IObservableList items,
        IStyleWriter styleWriter,
        IItemCollection3 itemCollection,
        IDataProvider dataProvider)
    {
        _unitSettings = unitSettings;
        _materialService = materialService;
        _items = items;
        _styleWriter = styleWriter;
        _itemCollection = itemCollection;
        _dataProvider = dataProvider;

        _comboBoxItems = _materialService.ObserveMaterials2().Select(x =>
        {
            var items2 = x.Select(y => new KeyValuePair<int, string>(y.Item1, y.Item2.Name)).ToList();
            // Names are ordered with VersionStringComparer, the same comparer RefreshAggregate
            // uses, so both lists order materials alike.
            items2.Sort((a, b) => VersionStringComparer.GetInstance().Compare(a.Value, b.Value));
            var defaultMaterial = _materialService.GetMaterial(null);
            // The default material is always placed first, after sorting, under the IndicatorId
            // sentinel. It does not come from the observed list, so it never takes part in the
            // name sort.
            items2.Insert(0, new KeyValuePair<int, string>(Sentinels.NullSentinel, defaultMaterial.Name));
            return items2;
        });
        _comboBoxItemsSubject = new Subject<IReadOnlyList<KeyValuePair<int, Material>>>();
        var replayedItems = _comboBoxItemsSubject.Replay(1);
        replayedItems.Connect();
        _comboBoxItemsSubscriptor = replayedItems;
        // Every material change rebuilds and re-emits the converted list. RemoveMaterial and
        // CreateMaterial also call RefreshAggregate directly, so one command can produce two
        // emissions.
        _materialService.ObserveMaterials2().Subscribe(OnMaterialChange);
        // A change of unit set re-emits the list, so the display density and price follow the new
        // units.
        measurementSystemSource.ObserveUnitSet().Subscribe(OnUnitSetChange);

        // 活动材料
        _activeMaterial = _materialService.ObserveSelection().Select(ParseMaterialId);
        // 活动材料颜色
        _activeMaterialColor = _materialService.ObserveMaterials2().Select(FilterColor).DistinctUntilChanged();
        // 活动材料名称
        _activeMaterialName = _materialService.ObserveName();
        // 是否有选中材料
        _hasSelection = _materialService.ObserveSelected();
    }

    #region Private Methods
    /// <summary>
    /// 刷新材料集
    /// </summary>
    private void RefreshAggregate()
    {
        var aggregateIds = _materialService.GetIndices();
        var materials = new List<KeyValuePair<int, Material>>();
        foreach (var id in aggregateIds)
        {
            var material = _materialService.GetMaterial(id);
            var convertedMaterial = CalculateDisplayDensityAndPrice1(material);
            materials.Add(new KeyValuePair<int, Material>(id, convertedMaterial));
        }

        // Unlike the label list, this list has no default entry at the front. Consumers pairing it
        // with LabelsStream must allow for that one-item offset.
        materials.Sort((a, b) => VersionStringComparer.GetInstance().Compare(a.Value.Name, b.Value.Name));
        // Pushes through a Subject whose latest list is replayed, so a subscriber that joins
        // later still receives the most recent list, including one emitted during construction.
        _comboBoxItemsSubject.OnNext(materials);
    }

    /// <summary>
    /// 转换单位
    /// </summary>
    /// <param name="material">材料</param>
    /// <returns></returns>
    private Material CalculateDisplayDensityAndPrice1(Material material)
    {
        var backendUnitSet = _unitSettings.GetUnitSet2();
        var displayUnitSet = _unitSettings.GetUnitSet();
        // When either unit set is missing, the material passes through unconverted, so callers may
        // see stored values rather than display values.
        if (backendUnitSet == null || displayUnitSet == null)
        {
            return material;
        }

        // Density uses DensityToDisplay on the way to display; CalculateDisplayDensityAndPrice2 uses
        // DensityToCore on the way back, so a value edited in the UI is converted with that opposite
        // call before it is stored.
        var displayDensity = _unitSettings.DensityToDisplay(material.Density);
        // Price is divided by the factor for one backend mass unit expressed in display units. If
        // one backend unit equals 1000 display units, a stored price of 5000 shows as 5.
        var displayPrice = (material.Price /
                            MeasurementSystemHelper.ConvertTo(backendUnitSet.Value.MassUnit, displayUnitSet.Value.MassUnit, 1d));
        return new Material(material.Name, material.EnableDensity, displayDensity, material.EnablePrice, displayPrice, material.Color);
    }
    /// <summary>
    /// 转换单位
    /// </summary>
    /// <param name="material">材料</param>
    /// <returns></returns>
    private Material CalculateDisplayDensityAndPrice2(Material material)
    {
        var backendUnitSet = _unitSettings.GetUnitSet2();
        var displayUnitSet = _unitSettings.GetUnitSet();
        if (backendUnitSet == null || displayUnitSet == null)
        {
            return material;
        }

        var displayDensity = _unitSettings.DensityToCore(material.Density);
        // This divides by the display-to-backend factor, which undoes the display conversion. With
        // 1000 display units per backend unit the factor is 0.001, so a displayed price of 5 is
        // stored as 5000.
        var displayPrice = (material.Price / MeasurementSystemHelper.ConvertTo(displayUnitSet.Value.MassUnit, backendUnitSet.Value.MassUnit, 1d));
        return new Material(material.Name, material.EnableDensity, displayDensity, material.EnablePrice, displayPrice, material.Color);
    }

    /// <summary>
    /// 取材料颜色集
    /// </summary>
    /// <param name="materials"></param>
    /// <returns></returns>
    private Color FilterColor(IReadOnlyList<Tuple<int, Material>> materials)
    {
        var colors = materials.Select(x => x.Item2.Color).ToList();
        // The current colour is included with every material colour, so the chosen colour differs
        // from all of them.
        colors.Add(_materialService.GetColor());

        return ColorFacade.GetDistinctiveColor(colors, true);
    }

    /// <summary>
    /// 将 Nullable 整数值转换为常规整数值，如果为 Null 则取 IndicatorId
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private int ParseId(int? id)
    {
        // A null id, meaning the default material, maps to the IndicatorId sentinel used as the
        // first combo entry.
        return id ?? Sentinels.NullSentinel;
    }

    /// <summary>
    /// 将整数值转换为 Nullable 整数值，假如 Id == IndicatorId，则取 Null
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private int? FilterExceptId(int id)
    {
        // This is the inverse of ParseId: the sentinel maps back to null, and every other id is
        // returned unchanged.
        return id != Sentinels.NullSentinel ? (int?)id : null;
    }

    /// <summary>
    /// 取选中项的材料 Id
    /// </summary>
    /// <param name="tuple"></param>
    /// <returns></returns>
    private int ParseMaterialId(Tuple<int?, Material> tuple)
    {
        return ParseId(tuple.Item1);
    }

    /// <summary>
    /// 监视材料集的变化，以即时反馈
    /// </summary>
    /// <param name="_"></param>
    private void OnMaterialChange(IReadOnlyList<Tuple<int, Material>> _)
    {
        RefreshAggregate();
    }

    /// <summary>
    /// 监视单位集更新，以做出转换等反馈
    /// </summary>
    /// <param name="_"></param>
    private void OnUnitSetChange(UnitSet? _)
    {
        RefreshAggregate();
    }

    /// <summary>
    /// 获得材料名称下拉菜单项
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<IReadOnlyList<KeyValuePair<int, string>>> IStyleStreams.LabelsStream()
    {
        return _comboBoxItems;
    }

    /// <summary>
    /// 获得材料集侦听器
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<IReadOnlyList<KeyValuePair<int, Material>>> IStyleStreams.MaterialsStream()
    {
        return _comboBoxItemsSubscriptor;
    }

    /// <summary>
    /// 获得当前活动材料ID
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<int> IStyleStreams.CountStream()
    {
        return _activeMaterial;
    }

    /// <summary>
    /// 获得当前活动材料颜色
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<Color> IStyleStreams.ColorStream()
    {
        return _activeMaterialColor;
    }

    /// <summary>
    /// 获得当前活动材料名称
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<string> IStyleStreams.NameStream()
    {
        return _activeMaterialName;
    }

    /// <summary>
    /// 获得当前是否有选中材料
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<bool> IStyleStreams.VisibilityStream()
    {
        return _hasSelection;
    }

    /// <summary>
    /// 获得当前选中材料颜色
    /// </summary>
    /// <returns></returns>
    [Cache]
    IObservable<Color> IStyleStreams.BackgroundColorStream()
    {
        return _materialService.ObserveColor();
    }
    #endregion

    #region Command

    /// <summary>
    /// 校验并保存材料
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    [Command]
    Task<bool> IMaterialStore.SaveMaterial(Material obj)
    {
        var tempMaterial = CalculateDisplayDensityAndPrice2(obj);
        // A save is refused, returning false, when the name is already in use or is blank. The
        // name check runs on the converted copy, whose name is unchanged by conversion.
        if (_materialService.FindIndex(tempMaterial.Name).HasValue ||
            string.IsNullOrWhiteSpace(tempMaterial.Name))
        {
            return Task.FromResult(false);
        }

        // The converted material, in stored units, is what is handed to the service. No explicit
        // refresh is called here; the list updates through the material subscription.
        _materialService.IndexOf(tempMaterial);
        return Task.FromResult(true);
    }

    /// <summary>
    /// 删除材料
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    [Command]
    Task IMaterialStore.RemoveMaterial(int id)
    {
        _materialService.SelectIndex(id);
        // Refreshes straight away so the list reflects the removal without waiting on the service
        // stream.
        RefreshAggregate();
        return Task.CompletedTask;
    }

    /// <summary>
    /// 设置货币符号
    /// </summary>
    /// <param name="name">货币符号</param>
    /// <returns></returns>
    [Command]
    Task IMaterialStore.SetCurrencySymbol(string name)
    {
        _materialService.SetName(name);
        RefreshAggregate();

        return Task.CompletedTask;
    }

    /// <summary>
    /// 设置当前材料颜色
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    [Command]
    Task IMaterialStore.SetMaterialColor(Color color)
    {
        _materialService.SetColor(color);
        return Task.CompletedTask;
    }

    /// <summary>
    /// 设置选中状态
    /// </summary>
    /// <param name="isChecked"></param>
    /// <returns></returns>
    [Command]
    Task IMaterialStore.SetMaterialVisible(bool isChecked)
    {
        _materialService.SetSelected(isChecked);
        return Task.CompletedTask;
    }

    /// <summary>
    /// 修改材料属性
    /// </summary>
    /// <param name="id"></param>
    /// <param name="material"></param>
    /// <returns></returns>
    [Command]
    Task IMaterialStore.ReplaceMaterial(int id, Material material)
    {
        // Incoming values are in display units and are converted back to stored units before
        // SetMaterial.
        var conversiveMaterial = CalculateDisplayDensityAndPrice2(material);
        _materialService.SetMaterial(id, conversiveMaterial);
        return Task.CompletedTask;
    }
    #endregion
}
