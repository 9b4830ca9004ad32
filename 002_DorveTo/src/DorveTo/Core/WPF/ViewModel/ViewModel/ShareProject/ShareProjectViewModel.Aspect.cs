using PostSharp.Patterns.Model;
namespace DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject {
  [global::PostSharp.Patterns.Model.NotifyPropertyChangedAttribute]
  partial class ShareProjectViewModel {
  }
}
