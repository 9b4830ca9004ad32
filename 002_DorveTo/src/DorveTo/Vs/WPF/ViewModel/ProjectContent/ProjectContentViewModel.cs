using PostSharp.Patterns.Model;

namespace DorveTo.Vs.WPF.ViewModel.ProjectContent;

internal partial class ProjectContentViewModel
{
}
