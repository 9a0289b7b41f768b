/*
 * Runs the main menu scene. Start finds the four panels under the first Canvas found, fills the
 * resolution dropdown, links the quality dropdown, sets a centred cursor texture and stops any
 * network session still running. Update copies the chosen resolution text, moves controller focus
 * through the buttons, readies a connected client and asks for its player object, and polls for a
 * key while a rebind is pending. UI events call toggle to switch panels, startNet to host or join,
 * setRes and setQual for display settings, and toggleListen to begin a rebind. keyListen finishes
 * the rebind by writing KeyBindings.kb and saving it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Mirror;
using TMPro;
using System;
public class Menu : MonoBehaviour
{
    public bool fullscreen=true;
    public GameObject main;
    public GameObject settings;
    public GameObject multi;
    public GameObject keybinds;
    private GameObject prompt;
    private string kbIndex="";

    private Texture2D crosshair;

    /// <summary>
    /// Controller focus index into buttons. It is kept as a float and rounded when used, and it
    /// stays clamped to 0..Count-1.
    /// </summary>
    private float selected=0;
    /// <summary>
    /// Caption text of the resolution dropdown, refreshed by Update every frame. setRes() matches
    /// it against Resolution.ToString().
    /// </summary>
    private string desRes="";
    
    void Start(){
        fullscreen=true;
        Application.targetFrameRate=60;
        // Collected once here, so controller navigation only reaches buttons that exist when the
        // scene starts.
        buttons=new List<Button>(FindObjectsOfType<Button>());
        //Crosshair
        crosshair = Resources.Load <Texture2D> ("Materials/Textures/3rdCrosshair");
        // The hotspot is the texture centre, so a 32x32 texture clicks at (16,16).
        Cursor.SetCursor (crosshair, new Vector2 (crosshair.width / 2, crosshair.height / 2), CursorMode.Auto);
        //Menu script
        Cursor.lockState=CursorLockMode.Confined;
        main=FindObjectOfType<Canvas>().transform.Find("Main").gameObject;
        settings=FindObjectOfType<Canvas>().transform.Find("Settings").gameObject;
        multi=FindObjectOfType<Canvas>().transform.Find("Multi").gameObject;
        keybinds=FindObjectOfType<Canvas>().transform.Find("KeyBindings").gameObject;
        prompt=keybinds.transform.Find("Message").gameObject;
        //Screen Resolution
        TMP_Dropdown resoDrop=settings.transform.Find("Resolution").GetComponent<TMP_Dropdown>();
        resoDrop.ClearOptions();
        foreach(Resolution r in Screen.resolutions){
            resoDrop.options.Add(new TMP_Dropdown.OptionData(r.ToString()));
        }
        // Options were added in Screen.resolutions order, so index i also means
        // Screen.resolutions[i], which setRes(int) relies on. If more than one option matches, the
        // last match is selected.
        for(int i=0;i<Screen.resolutions.Length;i++){
            if(resoDrop.options[i].text==Screen.currentResolution.ToString()){
                resoDrop.value=i;
            }
        }
        //Quality
        TMP_Dropdown qual=settings.transform.Find("Quality").GetComponent<TMP_Dropdown>();
        // Dropdown index i stands for quality level i+3 (see setQual), so level 4 appears as index
        // 1.
        qual.onValueChanged.AddListener(delegate{
            setQual(qual.value);
        });
        qual.value=QualitySettings.GetQualityLevel()-3;
        //Network Cleanup
        // A host's own client is connected too, so it is stopped with its server.
        if(NetworkClient.isConnected&&!NetworkServer.active){
            NetworkManager.singleton.StopClient();
        }else if(NetworkServer.active){
            NetworkManager.singleton.StopHost();
        }
        setRes();
    }
    private List<Button> buttons;
    private int lastStick=0;
    void Update(){
        // The caption changes as soon as the player picks an option, so setRes() always sees the
        // latest choice.
        desRes=settings.transform.Find("Resolution").GetComponent<TMP_Dropdown>().captionText.text;
        if(Input.GetJoystickNames().Length>0){
            foreach(string n in Input.GetJoystickNames()){
                Debug.Log("Controller:"+n);
            }
            Cursor.visible=false;
            // Edge trigger: focus moves only when the rounded stick value changes. Pushing up
            // gives 1, so selected drops by 1. Holding the stick does not move focus again until
            // it returns to 0, and that return subtracts nothing.
            if(lastStick!=Mathf.RoundToInt(Input.GetAxis("Vertical"))){
                selected-=Mathf.RoundToInt(Input.GetAxis("Vertical"));
            }
            selected=Mathf.Clamp(selected,0,buttons.Count-1);
            buttons[Mathf.RoundToInt(selected)].Select();
            lastStick=Mathf.RoundToInt(Input.GetAxis("Vertical"));
        }else{
            Cursor.visible=true;
        }
        //Network Ready
        if(NetworkClient.isConnected && !ClientScene.ready){
            ClientScene.Ready(NetworkClient.connection);
            if(ClientScene.localPlayer==null){
                ClientScene.AddPlayer(NetworkClient.connection);
            }
        }
        if(listen){
            keyListen(kbIndex);
        }
    }
    public void quit(){
        Application.Quit();
    }
    /// <summary>
    /// Hides all four panels, then shows one: 0 main, 1 settings, 2 multiplayer, 3 key bindings.
    /// Any other number leaves every panel hidden.
    /// </summary>
    public void toggle(int num){
        main.SetActive(false);
        settings.SetActive(false);
        multi.SetActive(false);
        keybinds.SetActive(false);
        switch(num){
            case 0:
                main.SetActive(true);
                break;
            case 1:
                settings.SetActive(true);
                break;
            case 2:
                // The room manager takes the Steam name before the panel opens, and the saved
                // address and port refill the text boxes.
                FindObjectOfType<NetworkRoomManager>().playername=SteamScript.GetName();
                multi.SetActive(true);
                if(PlayerPrefs.HasKey("ip")){
                    multi.transform.Find("IpAddress/TextBox").GetComponent<TMP_InputField>().text=PlayerPrefs.GetString("ip");
                }
                if(PlayerPrefs.HasKey("port")){
                    multi.transform.Find("Port/TextBox").GetComponent<TMP_InputField>().text=PlayerPrefs.GetString("port");
                }
                break;
            case 3:
                keybinds.SetActive(true);
                KeyBindings.load();
                // Every child except "back" and "Message" must have Label and Definition children.
                // The Definition text, lowercased and trimmed, is the key into KeyBindings.kb, so
                // " Jump " looks up "jump".
                foreach (Transform t in keybinds.transform){
                    Debug.Log(t.name);
                    if(t.name!="back"&&t.name!="Message"){
                        t.Find("Label").GetComponent<TextMeshProUGUI>().text=KeyBindings.kb[(t.Find("Definition").GetComponent<TextMeshProUGUI>().text.ToLower().Trim())].ToString();
                    }
                }
                break;
            default:
                break;
        }
    }
    public void startNet(int num){
        // Does nothing while a client is already active, which includes a running host. 0 hosts
        // and 1 joins.
        if(!NetworkClient.active){
            switch(num){
                case 0: //host
                // ushort.TryParse accepts only whole numbers from 0 to 65535, so "70000" or "abc"
                // falls to the default. The trimmed text is what gets saved.
                if(ushort.TryParse(multi.transform.Find("Port/TextBox").GetComponent<TMP_InputField>().text.Trim(),out ushort port)){
                    GameObject.Find("Networker").GetComponent<TelepathyTransport>().port=port;
                    PlayerPrefs.SetString("port",multi.transform.Find("Port/TextBox").GetComponent<TMP_InputField>().text.Trim());
                }else{
                    // An empty port box, or one that holds no port, falls back to 7777, and that
                    // default is not saved.
                    GameObject.Find("Networker").GetComponent<TelepathyTransport>().port=7777;
                }
                NetworkManager.singleton.StartHost();
                break;
                case 1: //join
                // An empty address box stops the join before anything is set, saved or started.
                if(multi.transform.Find("IpAddress/TextBox").GetComponent<TMP_InputField>().text.Trim()!=""){
                    NetworkManager.singleton.networkAddress=multi.transform.Find("IpAddress/TextBox").GetComponent<TMP_InputField>().text.Trim();
                    PlayerPrefs.SetString("ip",NetworkManager.singleton.networkAddress);
                    // port is the variable declared in the host case. Its scope covers the whole
                    // switch block, so it is reused here.
                    if(ushort.TryParse(multi.transform.Find("Port/TextBox").GetComponent<TMP_InputField>().text.Trim(),out port)){
                        GameObject.Find("Networker").GetComponent<TelepathyTransport>().port=port;
                        PlayerPrefs.SetString("port",multi.transform.Find("Port/TextBox").GetComponent<TMP_InputField>().text.Trim());
                    }else{
                        GameObject.Find("Networker").GetComponent<TelepathyTransport>().port=7777;
                    }
                    NetworkManager.singleton.StartClient();
                }
                break;
                default:
                break;
            }
        }
    }
    /// <summary>
    /// Reapplies the current resolution so that only the fullscreen flag changes.
    /// </summary>
    public void onToggle(bool fs){
        fullscreen=fs;
        setRes();
    }
    /// <summary>
    /// If no resolution string matches desRes, nothing changes. If several match, SetResolution is
    /// called once for each match.
    /// </summary>
    public void setRes(){
        Debug.Log("changing screen type "+fullscreen);
        foreach(Resolution r in Screen.resolutions){
            if(r.ToString()==desRes){
                Screen.SetResolution(r.width,r.height,fullscreen);
            }
        }
    }
    /// <summary>
    /// r is a dropdown index, so it relies on the options being in Screen.resolutions order.
    /// </summary>
    public void setRes(int r){
        Screen.SetResolution(Screen.resolutions[r].width,Screen.resolutions[r].height,fullscreen);
    }
    /// <summary>
    /// Maps indices 0, 1 and 2 to quality levels 3, 4 and 5. Any other index is ignored.
    /// </summary>
    public void setQual(int i){
        switch(i){
            case 0:
            QualitySettings.SetQualityLevel(3);
            break;
            case 1:
            QualitySettings.SetQualityLevel(4);
            break;
            case 2:
            QualitySettings.SetQualityLevel(5);
            break;
            default:
            break;
        }
    }
    public void play(){
        GetComponent<Loader>().load();
    }
    private bool listen;
    /// <summary>
    /// Stores the binding key for keyListen and disables the button under every child except
    /// "Message", including back. Input stays blocked until a key is pressed.
    /// </summary>
    public void toggleListen(string pass="poop"){
        listen=true;
        kbIndex=pass;
        foreach (Transform x in keybinds.transform){
            if(x.name!="Message"){
                x.GetComponentInChildren<Button>().interactable=false;
            }
        }
        prompt.SetActive(true);
    }
    /// <summary>
    /// Waits for any key or button press. It then checks every KeyCode that is held and binds each
    /// one in turn, so the last held code found wins.
    /// </summary>
    private void keyListen(string changeKey){
        if(Input.anyKeyDown){ //Checks if a button has been pressed
            foreach(KeyCode kcode in Enum.GetValues(typeof(KeyCode))) //Goes through all KeyCodes
            {
                if (Input.GetKey(kcode)) //Checks if the pressed key is the KeyCode
                {
                    // Escape ends the scan without binding, but codes checked before it may
                    // already be bound. The cleanup and save below still run.
                    if(kcode==KeyCode.Escape){
                        break;
                    }
                    Debug.Log("Key Pressed: " + kcode); //Outputs code
                    KeyBindings.kb[changeKey]=kcode;
                    foreach (Transform t in keybinds.transform){
                        Debug.Log(t.name);
                        if(t.name!="back"&&t.name!="Message"){
                            TextMeshProUGUI label=t.Find("Label").GetComponent<TextMeshProUGUI>();
                            KeyCode code=KeyBindings.kb[(t.Find("Definition").GetComponent<TextMeshProUGUI>().text.ToLower().Trim())];
                            label.text=code.ToString();
                        }
                    }
                }
            }
            // Reached after any press, whether or not a key was bound, so one press always ends
            // listening.
            listen=false;
            foreach (Transform x in keybinds.transform){
                if(x.name!="Message"){
                    x.GetComponentInChildren<Button>().interactable=true;
                }
            }
            prompt.SetActive(false);
            KeyBindings.save();
        }
    }
}
