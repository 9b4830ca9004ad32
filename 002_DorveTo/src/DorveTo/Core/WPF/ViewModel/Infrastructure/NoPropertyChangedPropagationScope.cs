 using PostSharp.Patterns.Model;
using System;
using System.ComponentModel;

namespace DorveTo.Core.WPF.ViewModel.Infrastructure
{
  class NoPropertyChangedPropagationScope : IDisposable
  {
    private readonly PropagationFlag _mustPropagateToService;
    private readonly INotifyPropertyChanged _postSharpPropertyObject;

    /// <summary>
    /// Clearing the flag on construction suspends propagation for the scope's whole lifetime, until
    /// Dispose sets it back.
    /// </summary>
    private NoPropertyChangedPropagationScope(PropagationFlag mustPropagateToService, ViewModelBase propertyObject)
    {
      _mustPropagateToService = mustPropagateToService;
      _postSharpPropertyObject = propertyObject;
      _mustPropagateToService.Value = false;
    }

    /// <summary>
    /// This overload keeps no object, so Dispose raises no deferred events and only restores the
    /// flag.
    /// </summary>
    private NoPropertyChangedPropagationScope(PropagationFlag mustPropagateToService, PureViewModelBase propertyObject = null)
    {
      _mustPropagateToService = mustPropagateToService;
      _mustPropagateToService.Value = false;
    }

    public static NoPropertyChangedPropagationScope Activate(PropagationFlag boolLock, ViewModelBase propertyObject)
    {
      return new NoPropertyChangedPropagationScope(boolLock, propertyObject);
    }

    public static NoPropertyChangedPropagationScope Activate(PropagationFlag boolLock)
    {
      return new NoPropertyChangedPropagationScope(boolLock);
    }

    public void Dispose()
    {
      if (_postSharpPropertyObject != null)
      {
        // Exceptions from raising deferred events are swallowed so the flag below is still
        // restored.
        try
        {
          NotifyPropertyChangedServices.RaiseEventsImmediate(_postSharpPropertyObject);
        }
        catch (Exception)
        {
        }
      }

      // Runs last so propagation resumes even without a property object.
      _mustPropagateToService.Value = true;
    }
  }
}
