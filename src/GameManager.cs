/*
 * Singleton that holds session state and switches between the main menu panel and the lobby panel.
 * Lobby events arrive through its public methods, which create or destroy player cards under the
 * object named "PlayerList". isLocal is true when the networkManager object is inactive; in that
 * case the username is the local client id instead of the Steam name.
 */
using Steamworks;
using Unity.Netcode;
using UnityEngine;

public class GameManager : NetworkBehaviour
{
    public static GameManager instance;
    public string username="Default";

    [Header("References")]
    [SerializeField] private GameObject networkManager;
    [SerializeField] private GameObject lobbyParent;
    [SerializeField] private GameObject mainMenuParent;

    [Header("Other Properties")]
    public bool connected = false;
    [SerializeField] private GameObject playerPrefab;
    public bool inGame = false;
    public bool isHost = false;
    public bool isLocal = false;
    public ulong myClientId = 0;

    // Start is called before the first frame update
    void Start() {
        // A second instance destroys only this component, not its GameObject.
        if (instance != null) { Destroy(this); } else { instance = this; }
        isLocal = !networkManager.activeSelf;
        Debug.Log(SteamClient.Name);
        username = isLocal ? NetworkManager.LocalClientId.ToString() : SteamClient.Name;
    }

    public void HostCreated() {
        mainMenuParent.SetActive(false);
        lobbyParent.SetActive(true);
        isHost = true;
        connected = true;
        // The host adds its own card here; cards for other members come through LobbyMemberJoin.
        InitializePlayerCard(username, SteamClient.SteamId);
    }

    public void ConnectedAsClient() {
        mainMenuParent.SetActive(false);
        lobbyParent.SetActive(true);
        isHost = false;
        connected = true;
    }

    public void LobbyMemberJoin(Friend member) {
        InitializePlayerCard(member.Name, member.Id);
    }

    public void LobbyMemberLeave(Friend member) {
        // Cards are named after the SteamId, so members sharing a display name are told apart.
        Destroy(GameObject.Find(member.Id.Value.ToString()));
    }

    public void Disconnected() {
        // Removes every PlayerCard in the scene, not just those under PlayerList.
        foreach (PlayerCard card in GameObject.FindObjectsByType<PlayerCard>(FindObjectsSortMode.None)) {
            Destroy(card.gameObject);
        }
        mainMenuParent.SetActive(true);
        lobbyParent.SetActive(false);
        isHost = false;
        connected = false;
    }

    public void Quit() {
        Application.Quit();
    }

    private void InitializePlayerCard(string displayName, SteamId id) {
        var card = Instantiate(playerPrefab, GameObject.Find("PlayerList").transform);
        card.GetComponent<PlayerCard>().Initialize(id, displayName);
        // LobbyMemberLeave finds cards by this exact name, so the two must stay in sync.
        card.name = id.Value.ToString();
    }
}
