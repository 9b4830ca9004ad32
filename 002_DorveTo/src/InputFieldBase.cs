/*
 * Base class for input fields whose subclasses supply the default texts, options and template
 * through abstract methods. The constructor wraps each of these factories in a Lazy, so each one
 * runs at most once, on the first call to its public getter. Because the constructor stores
 * delegates and does not call them, the virtual calls are deferred until after the subclass has
 * finished constructing. The class also keeps a settable view and chooses between factories from
 * ConnectionSettings and built-in fallbacks.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

internal abstract class InputFieldBase : ISettingsReader {
    /// <summary>
    /// The field names do not match what they hold. Each lazy field is filled by the factory named
    /// in the constructor, and the getters return those values.
    /// </summary>
    private readonly Lazy<string> localizedRawSensorFileFilter;

    private readonly Lazy<string> localizedRawSurveyFileFilter;

    private readonly Lazy<IHashProvider2> options;

    private readonly Lazy<string> localizedAllFilesFilter;

    private readonly Lazy<string> localizedSourceFileFilter;

    private readonly Lazy<string> localizedSensorMeasureSourceFileFilter;

    private readonly Lazy<IStringSetter> filter;

    private readonly Lazy<string> localizedSourceFileCompatFilter;

    private readonly Lazy<string> localizedSaveSscFilter;

    private readonly Lazy<string> localizedSaveVslFilter;

    /// <summary>
    /// Set only through SetState or SetCurrentView. It stays null until one of them is called.
    /// </summary>
    private IReadyState currentView;

    private readonly ILogger2 logger;

    public abstract Task<string> GetValueAsync();

    public abstract string GetText( string text, bool preferAutofix = false );

    public abstract IByteStore GetSection();

    public abstract ISurveyRepository GetRepository();

    protected abstract IFilterChain CreateDefaultInput();

    protected abstract IReadyState CreateView();

    protected abstract string GetDefaultTitle();

    protected abstract string GetDefaultDescription();

    protected abstract string GetDefaultCategory();

    protected abstract string GetDefaultUnit();

    protected abstract string GetDefaultLabel();

    protected abstract string GetDefaultFormat();

    protected abstract string GetDefaultHelpText();

    protected abstract IHashProvider2 CreateDefaultOptions();

    protected abstract IStringSetter CreateDefaultTemplate();

    public abstract string GetUnit();

    public abstract string GetSuffix();

    public abstract int GetCount();

    public abstract string GetIdentifier();

    public abstract string GetSourceKey();

    public abstract string GetSourceSecret();

    public abstract IKeyCodec GetRange();

    public abstract Task ApplyAsync( string value );

    protected InputFieldBase( ILogger2 logger ) {
        this.logger = logger;
        // Default Lazy mode is thread-safe with a single execution, so concurrent first reads
        // still call each factory once.
        this.localizedSourceFileFilter = new Lazy<string>( this.GetDefaultTitle );
        this.localizedSensorMeasureSourceFileFilter = new Lazy<string>( this.GetDefaultDescription );
        this.localizedSourceFileCompatFilter = new Lazy<string>( this.GetDefaultCategory );
        this.localizedRawSensorFileFilter = new Lazy<string>( this.GetDefaultUnit );
        this.localizedRawSurveyFileFilter = new Lazy<string>( this.GetDefaultLabel );
        this.localizedAllFilesFilter = new Lazy<string>( this.GetDefaultFormat );
        this.localizedSaveSscFilter = new Lazy<string>( this.GetDefaultHelpText );
        this.options = new Lazy<IHashProvider2>( this.CreateDefaultOptions );
        this.filter = new Lazy<IStringSetter>( this.CreateDefaultTemplate );
        // GetKey is backed by GetDefaultValue, which is virtual and gives an empty string unless
        // overridden.
        this.localizedSaveVslFilter = new Lazy<string>( this.GetDefaultValue );
    }

    protected IReadyState GetCurrentView() {
        return this.currentView;
    }

    protected void SetCurrentView( IReadyState value ) {
        this.currentView = value;
    }

    protected ILogger2 GetDescriptor() {
        return this.logger;
    }

    /// <summary>
    /// The settings' token factory wins when present. Otherwise the subclass builds a new default
    /// chain on every call.
    /// </summary>
    public IFilterChain GetMapping( ConnectionSettings settings ) {
        if (settings.GetTokenFactory() == null) {
            return this.CreateDefaultInput();
        }
        return settings.GetTokenFactory()();
    }

    public string GetName() {
        // Gives the result of GetDefaultTitle, computed on first use.
        return this.localizedSourceFileFilter.Value;
    }

    public string GetPath() {
        // Gives the cached GetDefaultDescription result.
        return this.localizedSensorMeasureSourceFileFilter.Value;
    }

    public string GetTitle() {
        // Gives the cached GetDefaultCategory result.
        return this.localizedSourceFileCompatFilter.Value;
    }

    public string GetVersion() {
        // Gives the cached GetDefaultUnit result.
        return this.localizedRawSensorFileFilter.Value;
    }

    public string GetDescription() {
        // Gives the cached GetDefaultLabel result.
        return this.localizedRawSurveyFileFilter.Value;
    }

    public string GetCategory() {
        // Gives the cached GetDefaultFormat result.
        return this.localizedAllFilesFilter.Value;
    }

    public string GetAlias() {
        // Gives the cached GetDefaultHelpText result.
        return this.localizedSaveSscFilter.Value;
    }

    public string GetKey() {
        return this.localizedSaveVslFilter.Value;
    }

    [SpecialName]
    public IHashProvider2 GetOptions() {
        return this.options.Value;
    }

    [SpecialName]
    public IStringSetter GetFilter() {
        return this.filter.Value;
    }

    protected virtual string GetDefaultValue() => string.Empty;

    public virtual IHandlerFacade GetLayout() => null;

    /// <summary>
    /// A view created here is not stored, so until SetState is called each call returns a new view
    /// from CreateView.
    /// </summary>
    public virtual IReadyState GetState() {
        IReadyState view = this.GetCurrentView();
        if (view != null) {
            return view;
        }
        return this.CreateView();
    }

    public void SetState( IReadyState p ) {
        this.SetCurrentView( p );
    }

    /// <summary>
    /// Without a request filter the field falls back to a NullDataService that shares this field's
    /// logger. Otherwise the filter gets the context, settings and logger.
    /// </summary>
    public virtual IRecordClient Resolve( ConnectionSettings settings, HostContext2 context ) {
        if (settings.GetRequestFilter() == null) {
            return new NullDataService( this.GetDescriptor() );
        }
        return settings.GetRequestFilter()( context, settings, this.GetDescriptor() );
    }

    [SpecialName]
    public virtual bool IsEnabled() => false;

    /// <summary>
    /// This and GetPalette return a new instance on each call.
    /// </summary>
    public virtual IHttpHeaderParser GetHeaderParser() => new HttpHeaderParser();

    public virtual IHttpClientProvider GetPalette() => new HttpClientProvider();
}
