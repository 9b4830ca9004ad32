namespace DorveTo.Core.WPF.ViewModel
{
  using PostSharp.Patterns.Model;

  /// <summary>
  ///     Provides a view model the list of projects.
  /// </summary>
  [NotifyPropertyChanged]
  public class ProjectListViewModel : SearchableListViewModel<ProjectsListItem>
  {
    public ProjectListViewModel(System.Collections.Generic.IEnumerable<ProjectsListItem> items)
      : base(items)
    {
    }

    /// <summary>The projects of the list's items, in the list's order, whatever the search shows.</summary>
    public System.Collections.Generic.IReadOnlyList<DorveTo.Core.Common.Domain.Storage.ProjectInfo> ProjectInfos =>
      System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(NonFilteredItemsTyped, item => item.ProjectInfo));
  }
}
