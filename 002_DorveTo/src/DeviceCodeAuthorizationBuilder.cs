/*
 * Builds a device-code token request: Create applies scopes and the callback, Validate rejects a
 * missing callback, and ExecuteAsync passes the connection info and the callback-holding
 * parameters to the processor.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public sealed class DeviceCodeAuthorizationBuilder : ProviderBuilderBase<DeviceCodeAuthorizationBuilder>
{
    /// <summary>
    /// Holds the callback set by WithCallback; ExecuteAsync sends this object to the processor as
    /// the request parameters.
    /// </summary>
    private readonly NotifierBase parameters = new NotifierBase();

    internal DeviceCodeAuthorizationBuilder(ILayerProcessor processor) : base(processor)
    {
    }

    private NotifierBase Parameters => parameters;

    internal override RequestKind GetTypeId()
    {
        return RequestKind.DeviceCode;
    }

    internal static DeviceCodeAuthorizationBuilder Create(ILayerProcessor processor, IEnumerable<string> scopes, Func<ErrorReport, Task> callback)
    {
        return new DeviceCodeAuthorizationBuilder(processor)
            .WithScopes(scopes)
            .WithCallback(callback);
    }

    public DeviceCodeAuthorizationBuilder WithCallback(Func<ErrorReport, Task> callback)
    {
        Parameters.SetHandler(callback);
        return this;
    }

    internal override Task<ApiResponse> ExecuteAsync(CancellationToken cancellationToken)
    {
        return GetProcessor().ExecuteAsync(GetConnectionInfo(), Parameters, cancellationToken);
    }

    /// <summary>
    /// Identifies this request as the device-code token acquisition call.
    /// </summary>
    internal override ClientConstants.ApiIds GetApiId()
    {
        return ClientConstants.ApiIds.AcquireTokenByDeviceCode;
    }

    protected override void Validate()
    {
        // Base checks run first; a callback that is still null then raises ArgumentNullException.
        base.Validate();
        if (Parameters.GetHandler() == null)
        {
            throw new ArgumentNullException(StringResolver.ResolveString(-1973309343), StringResolver.ResolveString(-1973309440));
        }
    }
}
