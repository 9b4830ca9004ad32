using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ImportSettings
{
  internal class PointCloudClassificationViewModel : PureViewModelBase
  {
    private byte _pointCloudClassificationIndex;
    private string _className;
    private long _pointsCount;
    private bool _isSelected;
    public byte PointCloudClassificationIndex { get => _pointCloudClassificationIndex; set => _pointCloudClassificationIndex = value; }
    public string ClassName { get => _className; set => _className = value; }
    public long PointsCount { get => _pointsCount; set => _pointsCount = value; }

    /// <summary>
    /// Only IsSelected raises a change notification, and only when the value actually changes, so
    /// bound checkboxes update without redundant events; the other properties are plain setters.
    /// </summary>
    public bool IsSelected { get => _isSelected; set { if (value == _isSelected) return; _isSelected = value; OnPropertyChanged(StringResolver.ResolveString(-1973139688)); } }
  }
}
