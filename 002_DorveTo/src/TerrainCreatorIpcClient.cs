    /// <summary>
    /// Each query first checks the companion tool's mutex and returns false if it is absent,
    /// without any request.
    /// </summary>
    internal sealed class TerrainCreatorIpcClient : IStateFlags
    {
        bool IStateFlags.IsEnabled()
        {
            return IsTerrainCreatorRunning();
        }

        bool IStateFlags.IsVisible()
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            // A new client is created for every call and is not reused.
            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973054164), dictionary);

            // Success means a reply came back with no error message; no reply payload is read.
            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        /// <summary>
        /// Asks the companion tool for its state, the request that IpcMessageHandler answers with
        /// its service identifiers: status is the open project's location (null when none is
        /// open), and isError is the handler's activity state (ProjectSessionController reads it as
        /// unsaved changes).
        /// </summary>
        bool IStateFlags.TryReadStatus(out string status, out bool isError)
        {
            status = null;
            isError = false;
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var result = CreateClient().SendRequest(StringResolver.ResolveString(-1973054146), new System.Collections.Generic.Dictionary<string, string>());
            if (result == null || !string.IsNullOrEmpty(result.ErrorMessage))
            {
                return false;
            }

            result.ReturnValues.TryGetValue("serviceStateJson", out status);
            isError = JsonHelper2.Deserialize<bool>(result.ReturnValues["defaultProjectLocation"]);
            return true;
        }

        bool IStateFlags.SetActive(bool active)
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            // The flag is sent as JSON text in the request dictionary.
            var value = JsonHelper2.Serialize(active);
            dictionary.Add(StringResolver.ResolveString(-1973053710), value);
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973053814), dictionary);

            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        bool IStateFlags.IsLoaded()
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973053799), dictionary);

            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        bool IStateFlags.IsBusy()
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973053782), dictionary);

            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        bool IStateFlags.IsValid()
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973053877), dictionary);

            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        bool IStateFlags.HasKey(string key)
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            // The key is sent unchanged as a request parameter.
            dictionary.Add(StringResolver.ResolveString(-1973053845), key);
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973053951), dictionary);

            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        bool IStateFlags.IsDirty()
        {
            if (!IsTerrainCreatorRunning())
            {
                return false;
            }

            var m_ipc_terrainCreator_cliente = CreateClient();
            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            var result = m_ipc_terrainCreator_cliente.SendRequest(StringResolver.ResolveString(-1973053913), dictionary);

            return result != null && string.IsNullOrEmpty(result.ErrorMessage);
        }

        private static IpcClient CreateClient()
        {
            return new IpcClient(StringResolver.ResolveString(-1973053891), StringResolver.ResolveString(-1973053491), StringResolver.ResolveString(-1973053477));
        }

        /// <summary>
        /// Opens the mutex only to test for its existence; the handle is discarded.
        /// </summary>
        private static bool IsTerrainCreatorRunning()
        {
            return System.Threading.Mutex.TryOpenExisting(DorveTo.Core.Common.Facade.ProductInfoHelper.TerrainCreatorApplicationMutexId, out _);
        }
    }
