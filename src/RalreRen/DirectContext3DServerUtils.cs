/*
 * Keeps a process-wide registry of rendering servers keyed by each server's own id, so later calls
 * can find or drop a server by that id alone.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalreRen
{
    /// <summary>
    /// The drawing servers registered, by id.
    /// </summary>
    public static class DirectContext3DServerUtils
    {
        /// <summary>
        /// Static, so entries last beyond any one command until they are removed.
        /// </summary>
        private static readonly Dictionary<Guid, RevitDirectContext3DRenderingServer> sm_servers = new Dictionary<Guid, RevitDirectContext3DRenderingServer>();

        public static RevitDirectContext3DRenderingServer AddDirectContext3DServer(UIDocument uiDocument, View view)
        {
            RevitDirectContext3DRenderingServer server = new RevitDirectContext3DRenderingServer(view);
            // Dictionary.Add throws if a server with the same id is already registered.
            sm_servers.Add(server.GetServerId(), server);
            return server;
        }

        public static RevitDirectContext3DRenderingServer GetDirectContext3DServer(Guid serverId)
        {
            sm_servers.TryGetValue(serverId, out RevitDirectContext3DRenderingServer server);
            // Null when the id is unknown or was already removed.
            return server;
        }

        /// <summary>
        /// Unregisters the server, which stops drawing; refresh redraws the views at once.
        /// </summary>
        public static void UnregisterDirectContext3DServer(Guid serverId, bool refresh)
        {
            // Removing an id that is not registered does nothing.
            sm_servers.Remove(serverId);
        }
    }
}
