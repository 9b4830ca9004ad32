/*
 * Records telemetry activities for a token cache. Create builds a session only for an authorized
 * unit. Activities are started and ended through the plugin host. Creating a context, ending an
 * activity and disposing each hand collected backing stores to the cache writer. Collection runs
 * under a lock, stamps the shared telemetry context onto the stores and keeps a plugin store only
 * when it carries a name entry. Dispose sends the entries first and then the step stores.
 */
using System;
using System.Collections.Generic;
using Microsoft.Identity.Client;

internal sealed class CacheSession : ITelemetrySession, IDisposable
{
	private readonly IStepRunner2 _stepRunner;
	private readonly INamed _cacheWriter;
	private readonly IPluginHost _pluginHost;
	private readonly IDocumentSource _documentSource;
	private readonly TelemetryContext _telemetryContext;
	private readonly bool _isExclusive;
	private readonly IItemContainer _container;
	private bool _isDisposed;
	private readonly object _syncRoot = new object();

	private CacheSession(
		ConnectionSettings settings,
		ISettingsReader settingsReader,
		IStepRunner2 stepRunner,
		INamed cacheWriter,
		IPluginHost pluginHost,
		IDocumentSource documentSource,
		TelemetryContext telemetryContext,
		bool isExclusive)
	{
		// Storage reports rows back through RemoveAccounts, so each row reaches the plugin host as
		// settings.
		_container = new CacheStorage(settings, settingsReader, new RowsCallback(RemoveAccounts), false);
		_stepRunner = stepRunner;
		_cacheWriter = cacheWriter;
		_pluginHost = pluginHost;
		_documentSource = documentSource;
		_telemetryContext = telemetryContext;
		_isExclusive = isExclusive;
	}

	/// <summary>
	/// Returns null instead of a session when the unit fails authorization, so callers must check
	/// the result.
	/// </summary>
	public static ITelemetrySession Create(ConnectionSettings settings, ISettingsReader settingsReader, IShellContext shellContext)
	{
		string unit = settingsReader.GetUnit();
		if (!IsAuthorized(shellContext.GetNavigator(), unit))
		{
			return null;
		}

		string suffix = settingsReader.GetSuffix();
		int count = settingsReader.GetCount();
		CacheOptions options = new PolicyGate(true);
		MessageLog2 messageLog = new MessageLog2();
		ExpiryPolicy expiryPolicy = new ExpiryPolicy(900000, messageLog);
		HashSet<string> names = new HashSet<string>();
		CachedEntryStore entryStore = new CachedEntryStore(600000, 30000, messageLog, options, names);
		TelemetryContext telemetryContext = TelemetryContext.Create(
			shellContext.GetNavigator(),
			settings.GetPath(),
			settings.GetDescription(),
			unit,
			suffix,
			shellContext.GetTitle(),
			count);
		INamed cacheWriter = new TokenCacheWriter(shellContext.GetPayloadHandler(), settingsReader, settings.GetPath());
		return new CacheSession(settings, settingsReader, messageLog, cacheWriter, entryStore, expiryPolicy, telemetryContext, true);
	}

	public IItemContainer Container => _container;

	/// <summary>
	/// The default authority accepts any unit; any other authority needs the unit to pass the code
	/// validator.
	/// </summary>
	private static bool IsAuthorized(Authority authority, string unit)
	{
		if (authority == Authority.Default)
		{
			return true;
		}

		return CodeValidator.IsValidCode(unit);
	}

	/// <summary>
	/// Fetches the document first, then pushes the current entries to the writer, and returns the
	/// fetched document.
	/// </summary>
	public NamedCount CreateContext()
	{
		NamedCount context = _documentSource.GetDocument();
		_cacheWriter.SetItems(CollectEntries());
		return context;
	}

	public ProjectItemEntry StartActivity(NamedCount count, string name)
	{
		return StartActivityWithTags(count, name, null);
	}

	/// <summary>
	/// Null tags become an empty list, so the plugin host never receives null for them.
	/// </summary>
	public ProjectItemEntry StartActivityWithTags(NamedCount count, string name, IEnumerable<string> tags)
	{
		return _pluginHost.LoadPlugin(count, name, tags ?? new List<string>());
	}

	/// <summary>
	/// Ends the activity as a success with server category and an empty error type and message.
	/// </summary>
	public void EndActivity(ProjectItemEntry entry, ApiResponse response)
	{
		EndActivity(entry, AxisKind.Success, ErrorCategory.Server, string.Empty, string.Empty);
	}

	/// <summary>
	/// Names the container after the entry path, attaches the outcome, then re-sends all entries so
	/// the writer holds the finished activity.
	/// </summary>
	public void EndActivity(ProjectItemEntry entry, AxisKind result, ErrorCategory category, string errorType, string message)
	{
		Container.SetName(entry.GetPath());
		_pluginHost.Attach(entry, result, category, errorType, message);
		_cacheWriter.SetItems(CollectEntries());
	}

	/// <summary>
	/// MSAL error codes replace the exception type name. MsalException is tested last because the
	/// other three types derive from it, and a non-MSAL exception keeps its type name with category
	/// Other. Example: an MsalClientException yields Failure, Client and its ErrorCode.
	/// </summary>
	public void EndActivity(ProjectItemEntry entry, Exception exception)
	{
		AxisKind result = AxisKind.Failure;
		ErrorCategory category;
		string errorType = exception.GetType().Name;
		string message = exception.Message;
		if (exception is MsalUiRequiredException uiRequiredException)
		{
			category = ErrorCategory.Server;
			errorType = uiRequiredException.ErrorCode;
		}
		else if (exception is MsalServiceException serviceException)
		{
			category = ErrorCategory.Server;
			errorType = serviceException.ErrorCode;
		}
		else if (exception is MsalClientException clientException)
		{
			category = ErrorCategory.Client;
			errorType = clientException.ErrorCode;
		}
		else if (exception is MsalException msalException)
		{
			category = ErrorCategory.Other;
			errorType = msalException.ErrorCode;
		}
		else
		{
			category = ErrorCategory.Other;
		}

		EndActivity(entry, result, category, errorType, message);
	}

	/// <summary>
	/// The flag makes repeat calls do nothing; flushing and saving run only when disposing is true.
	/// </summary>
	protected void Dispose3(bool disposing)
	{
		if (!_isDisposed)
		{
			if (disposing)
			{
				FlushEntries();
				SaveSteps();
			}

			_isDisposed = true;
		}
	}

	public void Dispose()
	{
		Dispose3(true);
	}

	/// <summary>
	/// Telemetry is written into the steps before their backing stores are read, so the saved
	/// stores carry it.
	/// </summary>
	private void SaveSteps()
	{
		List<LookupCache> caches = new List<LookupCache>();
		IEnumerable<IKeyValueStore> steps = _stepRunner.GetSteps();
		_telemetryContext.WriteTo(steps);
		foreach (IKeyValueStore step in steps)
		{
			caches.Add(step.GetBackingStore());
		}

		_cacheWriter.SetItems(caches);
	}

	private void FlushEntries()
	{
		_cacheWriter.SetItems(CollectEntries());
	}

	/// <summary>
	/// The lock covers the whole pass, so two collections never interleave their document opens and
	/// closes.
	/// </summary>
	private IEnumerable<LookupCache> CollectEntries()
	{
		List<LookupCache> entries = new List<LookupCache>();
		lock (_syncRoot)
		{
			IEnumerable<IKeyValueStore> plugins = _pluginHost.GetPlugins();
			if (_isExclusive)
			{
				_telemetryContext.WriteTo(plugins);
			}

			foreach (IKeyValueStore plugin in plugins)
			{
				LookupCache cache = plugin.GetBackingStore();
				// A store lacking the resolved key is dropped with a warning; a store that has it
				// opens the named document and is kept.
				if (cache.StringValues.TryGetValue(StringResolver.ResolveString(-1973417530), out string name))
				{
					_documentSource.OpenDocumentByName(name);
					entries.Add(cache);
				}
				else
				{
					Log(StringResolver.ResolveString(-1973418557), LogLevel2.Warning, LogCategory.Storage);
				}
			}

			// Exclusive mode ends by closing the document; otherwise document items are stamped
			// and appended after the plugin stores.
			if (_isExclusive)
			{
				_documentSource.CloseDocument();
			}
			else
			{
				IEnumerable<IKeyValueStore> documents = _documentSource.GetDocumentItems();
				_telemetryContext.WriteTo(documents);
				foreach (IKeyValueStore document in documents)
				{
					entries.Add(document.GetBackingStore());
				}
			}
		}

		return entries;
	}

	private void Log(string message, LogLevel2 level, LogCategory category)
	{
		_stepRunner.RunStep(message, level, category);
	}

	/// <summary>
	/// Applies each row as plugin settings in list order; an empty list does nothing.
	/// </summary>
	public void RemoveAccounts(List<Dictionary<string, string>> accounts)
	{
		foreach (Dictionary<string, string> account in accounts)
		{
			_pluginHost.ApplySettings(account);
		}
	}
}
