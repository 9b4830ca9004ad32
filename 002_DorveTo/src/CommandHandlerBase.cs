/*
 * Base for fluent command handlers that hold an export pipeline, check their own configuration and
 * then run a subclass's core work asynchronously. Callers chain setup calls such as AddFilter,
 * each returning the handler as TSelf, and then call RunAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

public abstract class CommandHandlerBase<TSelf> : Configurable<TSelf> where TSelf : Configurable<TSelf> {
    private readonly IExportPipeline pipeline;

    internal abstract Task<ApiResponse> RunCoreAsync(CancellationToken cancellationToken);

    internal CommandHandlerBase(IExportPipeline pipeline) : base(pipeline.Context()) {
        ServiceClient.EnsureInitialized();
        this.pipeline = pipeline;
    }

    /// <summary>
    /// Initialization is checked again here, and Validate runs before RunCoreAsync, so subclasses
    /// only ever run with a validated configuration.
    /// </summary>
    public override Task<ApiResponse> RunAsync(CancellationToken cancellationToken) {
        ServiceClient.EnsureInitialized();
        Validate();
        return RunCoreAsync(cancellationToken);
    }

    internal IExportPipeline GetContext() {
        return pipeline;
    }

    public TSelf AddFilter(IFilter filter) {
        EnsureConfigurable(StringResolver.ResolveString(-1973305710));
        // A null filter throws before anything is stored, so the filter, error kind and descriptor
        // all stay unchanged.
        GetOptions().SetFilter(filter ?? throw new ArgumentNullException(StringResolver.ResolveString(-1973305674)));
        GetOptions().SetErrorKind(ErrorKind.Filtered);
        GetOptions().SetDescriptor(new FilterDescriptor(GetOptions().GetFilter(), GetName()));
        return this as TSelf;
    }
}
