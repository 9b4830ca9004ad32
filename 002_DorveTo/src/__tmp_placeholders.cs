// TEMPORARY, never commit
internal class CacheContext {}
internal class ClientConstants { internal enum ApiIds { None } }
internal class ConnectionSettings {}
internal class PropertyBag {}
internal enum RequestKind { None }
internal class fwq {}
public class SessionEvent {}
internal class ServerProfile {}
internal class Route {}
internal class AuthorityCode {}
internal class LicenseDetails {}
internal enum ErrorKind { None }
internal abstract class NodeBase { internal virtual PropertyBag ToElement() => null; internal virtual PropertyBag BuildNode() => null; }
internal abstract class ApiClientBase {}
internal class Selection3 {}
internal interface IBinaryStateStore {}
internal interface IHashProvider2 {}
