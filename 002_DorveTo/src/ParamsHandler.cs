/// <summary>
/// Delegate taking any number of object arguments and returning an object.
/// </summary>
internal delegate object ParamsHandler<T>(params object[] args);
