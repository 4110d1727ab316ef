// Stand-ins for TextMeshPro (TMPro), Cinemachine and Netcode for GameObjects (Unity.Netcode): the
// members the scripts call. An RPC runs as a plain local call; the example sets the network roles
// as a host would.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }
        public float fontSize { get; set; } = 36f;
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
    }
}

namespace Unity.Netcode
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool IsOwner { get; internal set; }
        public bool IsServer { get; internal set; }
        public bool IsHost { get; internal set; }
        public NetworkManager NetworkManager => NetworkManager.Singleton;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public ulong LocalClientId { get; }

        private void Awake() => Singleton = this;
    }

    public class ServerRpcAttribute : System.Attribute { }

    public class RpcAttribute : System.Attribute { public RpcAttribute(SendTo target) { } }

    public enum SendTo { Owner, Everyone }
}

namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour { }
}
