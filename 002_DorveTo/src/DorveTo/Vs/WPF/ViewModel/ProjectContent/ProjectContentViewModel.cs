using PostSharp.Patterns.Model;

namespace DorveTo.Vs.WPF.ViewModel.ProjectContent;

[PostSharp.Patterns.Model.NotifyPropertyChanged]
public partial class ProjectContentViewModel
{
}
