using PostSharp.Patterns.Model;

// ReSharper disable once CheckNamespace
namespace DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject
{
	//=====================================================================================================================
	internal sealed partial class ShareProjectButtonViewModel
	{
	}
}
