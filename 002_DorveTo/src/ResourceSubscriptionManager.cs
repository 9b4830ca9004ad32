/*
 * Keeps one disposable property bag per input status, built from that status's validated file text
 * and kept in step with project item operations. A handler operation toggles the entry for its
 * status, an ActiveItem operation drops it, and a hub reset disposes and clears every entry.
 */
using System;
using System.Collections.Generic;

internal sealed class ResourceSubscriptionManager
{
  private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
  private readonly IDictionary<IInputStatus, IPropertyBag> resources = new Dictionary<IInputStatus, IPropertyBag>();

  public ResourceSubscriptionManager(IDrawingStateSource drawingState, EventSourceHub eventHub, ICoordinateSystemFactory2 coordinateSystemFactory)
  {
    this.coordinateSystemFactory = coordinateSystemFactory;
    drawingState.GetProjectItemOperations().Subscribe(this.OnOperations);
    eventHub.ObserveReset().Subscribe(_ => this.DisposeAll());
  }

  private void DisposeAll()
  {
    foreach (var resource in this.resources.Values)
    {
      resource.Dispose();
    }

    this.resources.Clear();
  }

  private void OnOperations(IReadOnlyList<IProjectItemOperation> operations)
  {
    foreach (var operation in operations)
    {
      var status = operation.GetItemContext() as IInputStatus;
      if (status == null)
      {
        continue;
      }

      if (operation is IProjectItemHandler)
      {
        // A second handler operation for a status that already has a resource disposes it rather
        // than rebuilding it.
        if (this.resources.ContainsKey(status))
        {
          this.resources[status].Dispose();
          this.resources.Remove(status);
          continue;
        }

        IPropertyBag resource = this.coordinateSystemFactory.CreateHorizontalSystem(status.GetValidatedFile().GetText(), null);
        // A null result stores nothing, so the next handler operation for that status tries again.
        if (resource == null)
        {
          continue;
        }

        this.resources.Add(status, resource);
      }
      else if (operation is ActiveItem && this.resources.ContainsKey(status))
      {
        this.resources[status].Dispose();
        this.resources.Remove(status);
      }
    }
  }
}
