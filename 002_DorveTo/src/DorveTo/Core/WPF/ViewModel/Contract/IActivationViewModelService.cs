using DorveTo.Core.Common.Domain.Activation;

namespace DorveTo.Core.WPF.ViewModel.Contract
{
    /// <summary>The account page as the licence service sees it: it hands over each new state.</summary>
    internal interface IActivationViewModelService
    {
        void SetActivationInfo(ActivationViewInfo activationInfo);
    }
}
