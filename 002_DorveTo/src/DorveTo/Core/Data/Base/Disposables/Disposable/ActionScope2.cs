/*
 * Brackets a block between two actions: the enter action runs in the constructor, and the stored
 * dispose action runs on each Dispose call.
 */
using System;

namespace DorveTo.Core.Data.Base.Disposables.Disposable
{
	public class ActionScope2 : IDisposable
	{
		private readonly System.Action disposeAction;
		public ActionScope2(System.Action enterAction, System.Action disposeAction)
		{
			this.disposeAction = disposeAction;
			// If this throws, no scope is returned, so the dispose action never runs.
			enterAction.Invoke();
		}
		public System.Action GetDisposeAction()
		{
			return (this.disposeAction);
		}
		public static ActionScope2 Create(System.Action enterAction, System.Action disposeAction)
		{
			return (new ActionScope2(enterAction, disposeAction));
		}
		public virtual void Dispose()
		{
			GetDisposeAction().Invoke();
		}
	}
}
