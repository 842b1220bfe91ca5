// Stand-in for the Unity engine: UNet in one process, the host being server and local client at once.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => NetworkServer.active;

        public bool isLocalPlayer
        {
            get { NetworkIdentity id = GetComponentInParent<NetworkIdentity>(); return id != null && id.isLocalPlayer; }
        }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool isLocalPlayer { get; set; }
        [field: NonSerialized] public uint netId { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        // The players added for connections (ClientScene.AddPlayer).
        public int numPlayers => ClientScene.addPlayerRequests;
        public static string networkSceneName { get; internal set; } = "";

        /// <summary>
        /// Only records the name and logs it; Unity's NetworkManager also loads the new scene and
        /// marks clients not ready, none of which happens in this stub.
        /// </summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            Debug.Log("ServerChangeScene " + newSceneName);
        }
    }

    public static class NetworkServer
    {
        static uint lastNetId;

        public static bool active { get; set; } = true;
        public static bool clientsNotReady { get; private set; }

        public static void Spawn(GameObject obj)
        {
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id == null) Debug.LogError("NetworkServer.Spawn: " + obj.name + " has no NetworkIdentity");
            else if (id.netId == 0) id.netId = ++lastNetId;
        }

        public static void Destroy(GameObject obj) => Object.Destroy(obj);
        public static void SetAllClientsNotReady() => clientsNotReady = true;

        internal static void Reset()
        {
            active = true;
            clientsNotReady = false;
            lastNetId = 0;
            NetworkManager.networkSceneName = "";
            ClientScene.addPlayerRequests = 0;
        }
    }

    public static class ClientScene
    {
        internal static int addPlayerRequests;

        /// <summary>
        /// Only counts the request and always returns true; Unity's ClientScene.AddPlayer sends a
        /// request to the server and returns false when the client is not connected or not ready.
        /// </summary>
        public static bool AddPlayer(short playerControllerId)
        {
            addPlayerRequests++;
            return true;
        }
    }
}
