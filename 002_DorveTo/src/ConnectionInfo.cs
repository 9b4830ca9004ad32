/*
 * Carries the settings of one connection as plain get and set pairs, plus a table of status text
 * keyed by error kind label. Fields start at their defaults, null, empty Guid and false, except
 * the serializer, which starts as a new ServiceMetadata, and the status table, which is never
 * replaced.
 */
using System;
using System.Collections.Generic;

internal sealed class
ConnectionInfo
{
  private ClientConstants.ApiIds
  apiIds;

  private Guid
  sessionId;

  private Guid
  clientId;

  private bool
  isActive;

  private IEnumerable<string>
  names;

  private IDictionary<string, string>
  headers;

  private string
  endpoint;

  private ActionContext
  provider;

  private RequestKind
  logger;

  private IDictionary<string, string>
  metadata;

  private ConnectionResolver
  resolver;

  /// <summary>
  /// Keyed by the label of an ErrorKind, so kinds that share a label share one entry, and repeated
  /// calls overwrite rather than throw.
  /// </summary>
  private readonly Dictionary<string, string>
  statusEntries =
  new Dictionary<string, string>();

  private IMetadataProvider2
  serializer =
  new ServiceMetadata();

  public ClientConstants.ApiIds
  GetApiIds() =>
  apiIds;

  public void
  SetApiIds(ClientConstants.ApiIds value) =>
  apiIds = value;

  public Guid
  GetSessionId() =>
  sessionId;

  public void
  SetSessionId(Guid value) =>
  sessionId = value;

  public Guid
  GetClientId() =>
  clientId;

  public void
  SetClientId(Guid value) =>
  clientId = value;

  public bool
  GetIsActive() =>
  isActive;

  public void
  SetIsActive(bool value) =>
  isActive = value;

  public IEnumerable<string>
  GetNames() =>
  names;

  public void
  SetNames(IEnumerable<string> value) =>
  names = value;

  public IDictionary<string, string>
  GetHeaders() =>
  headers;

  public void
  SetHeaders(IDictionary<string, string> value) =>
  headers = value;

  public string
  GetEndpoint() =>
  endpoint;

  public void
  SetEndpoint(string value) =>
  endpoint = value;

  public ActionContext
  GetProvider() =>
  provider;

  public void
  SetProvider(ActionContext value) =>
  provider = value;

  public RequestKind
  GetLogger() =>
  logger;

  public void
  SetLogger(RequestKind value) =>
  logger = value;

  public IMetadataProvider2
  GetSerializer() =>
  serializer;

  public void
  SetSerializer(IMetadataProvider2 value) =>
  serializer = value;

  public IDictionary<string, string>
  GetMetadata() =>
  metadata;

  public void
  SetMetadata(IDictionary<string, string> value) =>
  metadata = value;

  public ConnectionResolver
  GetResolver() =>
  resolver;

  public void
  SetResolver(ConnectionResolver value) =>
  resolver = value;

  public void
  SetStatus(ErrorKind kind)
  {
    // Stores the same text as the two-argument overload does with isSet true.
    statusEntries[PlatformLabels.GetDsmLabel(kind)] =
    StringResolver.ResolveString(-1973309153);
  }

  public void
  SetStatus(
    ErrorKind kind,
    bool isSet)
  {
    // Starts with the unset text and switches to the set text only when isSet is true.
    var
    value =
    StringResolver.ResolveString(-1973309150);

    if (isSet)
    {
      value =
      StringResolver.ResolveString(-1973309153);
    }

    statusEntries[PlatformLabels.GetDsmLabel(kind)] =
    value;
  }

  /// <summary>
  /// Returns the live table rather than a copy, so later SetStatus calls show up for a caller, and
  /// changing it while a caller enumerates it throws.
  /// </summary>
  public IEnumerable<KeyValuePair<string, string>>
  GetStatusEntries() =>
  statusEntries;
}
