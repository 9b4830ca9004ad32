/// <summary>
/// Runs a confirmation delegate asynchronously; that delegate receives a Func&lt;bool&gt; and
/// returns Task&lt;bool&gt;.
/// </summary>
internal interface IRetryPolicy
{
    System.Threading.Tasks.Task ConfirmAsync(
        System.Func<System.Func<bool>, System.Threading.Tasks.Task<bool>> confirm);
}
