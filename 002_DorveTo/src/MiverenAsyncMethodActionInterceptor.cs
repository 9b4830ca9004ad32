/// <summary>
/// The interceptor that AsyncMethodInterceptorAttribute names for the asynchronous methods of a
/// service of type TService.
/// </summary>
internal sealed class MiverenAsyncMethodActionInterceptor<TService>
{
}
