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

        bool IStateFlags.__ndedaaca990e0796fb562179c()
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
