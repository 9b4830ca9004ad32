using PostSharp.Patterns.Model;

// ReSharper disable once CheckNamespace
namespace DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject
{
	//=====================================================================================================================
	[NotifyPropertyChanged]
	public sealed partial class ShareProjectButtonViewModel
	{
	}
}
