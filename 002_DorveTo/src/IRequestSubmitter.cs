/*
 * Submits descriptions under a name, optionally right away, and returns an IAnimationPlayer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IRequestSubmitter
{
    Task<IAnimationPlayer> SubmitRequest(List<DescriptionHolder> descriptions, string name, bool immediate);
}
