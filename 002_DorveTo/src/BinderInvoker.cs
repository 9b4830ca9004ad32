/// <summary>
/// Delegate that calls a member on a target with variable object arguments and returns the result.
/// </summary>
internal delegate TResult BinderInvoker<T, TResult>(T target, params object[] args);
