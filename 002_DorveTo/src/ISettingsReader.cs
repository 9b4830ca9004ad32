/*
 * Accessor for a settings entry's strings, sub-services and ready state, with asynchronous value
 * reading and applying. Apart from these, most members are plain parameterless getters.
 */
using System.Threading.Tasks;

internal interface ISettingsReader
{
	string GetName();

	string GetPath();

	string GetTitle();

	Task<string> GetValueAsync();

	string GetVersion();

	string GetDescription();

	string GetCategory();

	/// <summary>
	/// The fallback flag is passed along with the key for this lookup.
	/// </summary>
	string GetText(string key, bool fallback);

	string GetAlias();

	string GetKey();

	string GetSourceKey();

	string GetSourceSecret();

	IByteStore GetSection();

	ISurveyRepository GetRepository();

	IHandlerFacade GetLayout();

	IHashProvider2 GetOptions();

	IStringSetter GetFilter();

	/// <summary>
	/// This getter needs ConnectionSettings to produce its IFilterChain.
	/// </summary>
	IFilterChain GetMapping(ConnectionSettings settings);

	IKeyCodec GetRange();

	string GetUnit();

	string GetSuffix();

	int GetCount();

	string GetIdentifier();

	IReadyState GetState();

	void SetState(IReadyState state);

	Task ApplyAsync(string value);

	/// <summary>
	/// Needs both connection settings and a HostContext2 to produce an IRecordClient.
	/// </summary>
	IRecordClient Resolve(ConnectionSettings settings, HostContext2 context);

	IHttpHeaderParser GetHeaderParser();

	bool IsEnabled();

	IHttpClientProvider GetPalette();
}
