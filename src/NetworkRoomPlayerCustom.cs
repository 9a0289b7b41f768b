/*
 * Shows one lobby player in the room scene. Each frame it sets the ready button text, the ready
 * marker and the name tag. The owning client sends its name once to the server, which syncs it to
 * all copies.
 */
using UnityEngine;
using Mirror;
using TMPro;
public class NetworkRoomPlayerCustom : NetworkRoomPlayer
{
    public GameObject rdy;
    public GameObject status;
    public GameObject nametag;
    /// <summary>
    /// Uses as, so this is null when the singleton is not a NetworkRoomManager.
    /// </summary>
    private NetworkRoomManager room=NetworkManager.singleton as NetworkRoomManager;
    void Update(){
        if (!NetworkManager.IsSceneActive(room.RoomScene))
            return;
        if(isLocalPlayer){
            // Only the owner's copy changes the button text. The ready marker updates on every
            // copy.
            if(readyToBegin){
                rdy.GetComponentInChildren<TextMeshProUGUI>().text="Cancel";
            }else{
                rdy.GetComponentInChildren<TextMeshProUGUI>().text="Ready Up";
            }
        }
        status.SetActive(readyToBegin);
        
        // The local entry sends its Steam name once; every entry shows the name its own player sent.
        if(nameGet&&isLocalPlayer){
            CmdSetName(SteamScript.GetName());
            nameGet=false;
        }
        nametag.GetComponentInChildren<TextMeshProUGUI>().text=playerName;
    }
    /// <summary>
    /// Starts true so the name is sent on the first frame in the room scene.
    /// </summary>
    private bool nameGet=true;
    [SyncVar]
    public string playerName;
    /// <summary>
    /// Runs on the server when the owning client calls it. Setting the SyncVar sends the name to
    /// every client.
    /// </summary>
    [Command]
    void CmdSetName(string name){
        playerName=name;
    }
}
