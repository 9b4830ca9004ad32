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
  }
}
