using Steamworks;
using TMPro;
using UnityEngine;

/// <summary>
/// Lobby entry for one player.
/// </summary>
public class PlayerCard : MonoBehaviour
{
    public SteamId steamId;

    public void Initialize(SteamId id, string displayName) {
        steamId = id;
        GetComponentInChildren<TMP_Text>().text = displayName;
    }
}
