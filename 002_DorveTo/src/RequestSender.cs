/*
 * Sends one request through a cache loader with options that carry the layer's ajwt() value, and
 * fills the result's cjht from the layer when the loader leaves it null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

static internal class RequestSender
{
    static internal async Task<AuthResult2> SendAsync(LayerRecord layer, CacheLoaderBase loader, CacheContext context, CancellationToken cancellationToken)
    {
        context.blkp().btbp().Debug(StringResolver.ResolveString(-1973394083));
        // The loader call starts only after this awaited task completes.
        await context.blkq().aipm().ConfigureAwait(false);
        var result = await loader.ajpv(getOptions(layer.ajwt()), cancellationToken).ConfigureAwait(false);

        if (result.cjht == null)
        {
            result.cjht = layer.ajwt();
            context.blkp().btbp().Info(StringResolver.ResolveString(-1973394054));
        }

        return result;
    }

    static private Dictionary<string, string> getOptions(string name)
    {
        // The resolved string used as the first value is also the key under which the name is
        // stored.
        var options = new Dictionary<string, string> { [StringResolver.ResolveString(-1973387856)] = StringResolver.ResolveString(-1973391273) };
        options[StringResolver.ResolveString(-1973391273)] = name;
        return options;
    }
}
