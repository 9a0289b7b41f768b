using UnityEngine;
using Mirror;
using TMPro;
public class NetworkRoomPlayerCustom : NetworkRoomPlayer
{
    public GameObject rdy;
    public GameObject status;
    public GameObject nametag;
    /// <summary>
    /// Read when the object is created, so a room manager must already be the singleton.
    /// </summary>
    private NetworkRoomManager room=NetworkManager.singleton as NetworkRoomManager;
    void Update(){
        if (!NetworkManager.IsSceneActive(room.RoomScene))
            return;
        if(isLocalPlayer){
            if(readyToBegin){
                rdy.GetComponentInChildren<TextMeshProUGUI>().text="Cancel";
            }else{
                rdy.GetComponentInChildren<TextMeshProUGUI>().text="Ready Up";
            }
        }
        status.SetActive(readyToBegin);
        
        // The name tag is set only once, from the local Steam name, on every room player entry.
        if(nameGet){
            nametag.GetComponentInChildren<TextMeshProUGUI>().text=SteamScript.GetName();
            nameGet=false;
        }
    }
    private bool nameGet=true;
}
