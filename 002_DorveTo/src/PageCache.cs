/*
 * Adapts a page counter to async start, stop, pause and seek controls and reports whether any
 * pages exist. Each control logs a resolved message, then forwards to the counter; start, stop and
 * pause swallow MethodNotAuthorizedException.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.ApplicationMode;

sealed class PageCache : IAsyncControl, IPageState
{
  #region Fields

  readonly ICurrentValueSource currentValueSource;
  readonly IPageCounter pageCounter;
  readonly IListSelection listSelection;
  readonly IObservable<bool> hasPages;

  #endregion

  #region Constructors

  public PageCache( ICurrentValueSource currentValueSource, IPageCounter pageCounter, IListSelection listSelection )
  {
    this.currentValueSource = currentValueSource;
    this.pageCounter = pageCounter;
    this.listSelection = listSelection;
    // Built once per instance: a count of 0 yields false, 3 yields true.
    this.hasPages = this.pageCounter.PageCount().Select( count => count > 0 );
  }

  #endregion

  #region Methods

  IObservable<bool> IPageState.HasPages() => this.hasPages;

  [UIThread]
  Task IAsyncControl.StartAsync()
  {
    try
    {
      LogAction( -1973050677 );
      // Not awaited, so the completed task below returns whatever the counter's progress.
      this.pageCounter.StartAsync();
    }
    catch( MethodNotAuthorizedException )
    {
    }

    return Task.CompletedTask;
  }

  [UIThread]
  Task IAsyncControl.StopAsync()
  {
    try
    {
      LogAction( -1973148154 );
      this.pageCounter.StopAsync();
    }
    catch( MethodNotAuthorizedException )
    {
    }

    return Task.CompletedTask;
  }

  [UIThread]
  Task IAsyncControl.PauseAsync()
  {
    try
    {
      LogAction( -1973148147 );
      // Pause receives the current selection size, e.g. 2 selected items pass 2, and the counter's
      // task is returned directly.
      return this.pageCounter.PauseAsync( this.listSelection.GetSelectedCount() );
    }
    catch( MethodNotAuthorizedException )
    {
    }

    return Task.CompletedTask;
  }

  [UIThread]
  Task IAsyncControl.SeekAsync( int page )
  {
    LogAction( -1973148143 );
    // Nothing is caught here, so MethodNotAuthorizedException reaches the caller.
    return this.pageCounter.PauseAsync( page );
  }

  static void LogAction( int messageId )
  {
    // The resolved text becomes the single argument of the logger write.
    var message = StringResolver.ResolveString( messageId );
    var arguments = new object[] { message };
    ILogger logger = ResourceLoader.CreateReader();
    logger.Write( ResourceLoader.GetResourceStream(), ",9e;E-ROj#", arguments );
  }

  #endregion
}
