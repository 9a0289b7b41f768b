/*
 * Runs the match for one networked scene: it waits until every player has loaded, then the server
 * spawns enemies in waves, counts kills and player deaths, and triggers intermissions, the final
 * cutscene or the game-over screen through client RPCs. Start finds the local player and readies
 * the HUD, shop and player colors. Update then refreshes the HUD each frame, counts down the
 * relief timer and moves the shop selection, and on the server it drives waveCheck. The SyncVars
 * killed, relief, dead and maxEnemies carry shared state from server to clients, while wave is a
 * plain field that RpcIntermission advances on each client.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.Timeline;
using Mirror;




public class Director : NetworkBehaviour
{
    /// <summary>
    /// The player object owned by this client, chosen in Start; the HUD, the health and grenade
    /// bars and the enemy spawn positions all read from it.
    /// </summary>
    public Player player;
    public float funds;
    /// <summary>
    /// Enemies killed in the current wave; waveCheck compares it with maxEnemies and
    /// RpcIntermission resets it to 0.
    /// </summary>
    [SyncVar]
    public int killed;
    /// <summary>
    /// Seconds left in the break between waves, counted down in Update; waveCheck spawns nothing
    /// while it is above 0.
    /// </summary>
    [SyncVar]
    public float relief;
    /// <summary>
    /// True until the server sees every connected player in the scene; while it is set, waveCheck
    /// does nothing.
    /// </summary>
    [SyncVar]
    bool holdOn;
    bool debug;
    
    //shop vars
    float selected;
    /// <summary>
    /// The shop's buttons, gathered once in Start; selected is clamped to their index range.
    /// </summary>
    List<Button> buttons;
    /// <summary>
    /// Rounded vertical input from the previous frame, so a held stick moves the shop selection
    /// only once per push.
    /// </summary>
    int lastStick;
    GameObject shop;

    NetworkRoomManager netManager;
    /// <summary>
    /// Count of dead players; when it reaches the number of Player objects, the server ends the
    /// game.
    /// </summary>
    [SyncVar]
    public int dead;
    [SyncVar]
    public int loadedPlayers;
    public bool gameOver;
    public bool paused;

    int wave = 1;
    int maxWaves = 4;

    /// <summary>
    /// Total enemies for the current wave, which waveCheck sets to 12 per connected player.
    /// </summary>
    [SyncVar]
    int maxEnemies;


    // Start is called before the first frame update
    void Start()
    {   
        gameOver = false;
        paused = false;
        debug = false;
        netManager = FindObjectOfType<NetworkRoomManager>();
        Application.targetFrameRate = 60;
        
        foreach(Player p in FindObjectsOfType<Player>()){
            if(p.isLocalPlayer){
                player = p;
            }
        }
        
        holdOn = true;

        // relief starts at 999 so the break cannot run out on its own while the game waits for
        // players; the server sets it to 0 once everyone is in.
        if(holdOn){
            relief = 999;
        }


        Weapons.refresh();
        FindObjectOfType<Store>().initShop();
        healthCheck();
        bombCheck();
        
        shop = GameObject.Find("Canvas").transform.Find("Shop").gameObject;
        buttons = new List<Button>(shop.GetComponentsInChildren<Button>());
        funds = 1000;

        if(GameObject.Find("Helicopter")){
            GameObject.Find("Helicopter").SetActive(false);
        }

        foreach(Player p in FindObjectsOfType<Player>()){
            p.CmdgunSwap();
            
            p.playerColor = p.transform.Find("Cube.001").GetComponent<Renderer>().material.color;
        }
    }

    [ClientRpc]
    void rpcColorize(){
        foreach(Player player in FindObjectsOfType<Player>()){
            player.transform.Find("Cube.001").GetComponent<Renderer>().material.color = player.playerColor;
            player.transform.Find("Cube.002").GetComponent<Renderer>().material.color = player.playerColor;
            player.transform.Find("Cube.004").GetComponent<Renderer>().material.color = player.playerColor;
            player.transform.Find("Cylinder").GetComponent<Renderer>().material.color = player.playerColor;
        }
    }

    [ClientRpc]
    void rpcNamer(GameObject play, string name){
        foreach(Player player in FindObjectsOfType<Player>()){
                if(player==play.GetComponent<Player>()){
                    player.name = name;
                }
                string message = isServer?"Server pname":isClient?"Client pname":"";
                Debug.Log(message+": "+player.playerName);
        }
    }

    // Update is called once per frame
    void Update()
    {   
        
        if(isServer){
            if(debug){
                if(netManager.playersInScene==netManager.numPlayers && holdOn){
                    foreach(Player play in FindObjectsOfType<Player>()){
                        string name = play.name;
                        rpcNamer(play.gameObject, name);
                        rpcColorize();
                    }
                    holdOn = false;
                }
            }
            else if(!debug&&netManager.playersInScene==netManager.numPlayers && holdOn){
                holdOn = false;
                relief = 0;
                foreach(Player play in FindObjectsOfType<Player>()){
                    rpcNamer(play.gameObject, play.name);
                }
            }
        }


        ui();
        // relief is measured in seconds, so at 60 frames per second it drops by about 1/60 each
        // frame.
        relief -= 1*Time.deltaTime;

        if(relief<=0){
        
            if(FindObjectOfType<Canvas>().transform.Find("Relief").gameObject.activeInHierarchy){
                FindObjectOfType<Canvas>().transform.Find("Relief").gameObject.SetActive(false);
                FindObjectOfType<Canvas>().transform.Find("WaveComplete").gameObject.SetActive(false);
            }
        }


        if(shop.activeInHierarchy){
            // Only a change in the rounded axis counts, so holding the stick moves the selection
            // by one step, not one step per frame; pushing up (+1) lowers the index.
            if(lastStick!=Mathf.RoundToInt(Input.GetAxis("Vertical"))){
                selected -= Mathf.RoundToInt(Input.GetAxis("Vertical"));
            }

            // Clamping to 0..Count-1 keeps selected a valid button index when the stick pushes
            // past the first or last button.
            selected = Mathf.Clamp(selected, 0, buttons.Count-1);
            lastStick = Mathf.RoundToInt(Input.GetAxis("Vertical"));
        }

        
        //Waves/Cutscene

        // Once the game is over (cutscene or game end) the server runs no more waves or end checks.
        if(isServer){
            if(NetworkServer.active&&!gameOver){
                waveCheck();

                // With 3 Player objects in the scene, RpcgameEnd is sent once dead reaches 3.
                if(dead>=FindObjectsOfType<Player>().Length){
                    RpcgameEnd();
                }
            }
        }

        if(Input.GetKeyDown(KeyCode.P)&&isServer){
            
            RpcCutScene();
        }
    
    }


    /// <summary>
    /// Binds timeline tracks by name: the "SoldierTrack" track drives the actor's Animator and the
    /// "SoldierActivate" track gets the actor object itself. Other tracks keep their bindings.
    /// </summary>
    public void SetActors(GameObject actor){
        foreach (TrackAsset asset in (GetComponent<PlayableDirector>().playableAsset as TimelineAsset).GetOutputTracks())
        {
            if(asset.name == "SoldierTrack"){
                GetComponent<PlayableDirector>().SetGenericBinding(asset, actor.GetComponent<Animator>());
            }
            else if(asset.name == "SoldierActivate"){
                GetComponent<PlayableDirector>().SetGenericBinding(asset, actor);
            }
        }
    }

    


    [ClientRpc]
    public void RpcDie(GameObject p){
        List<Transform> models = new List<Transform>(p.transform.GetComponentsInChildren<Transform>());
        // GetComponentsInChildren also returns the root's own Transform, so it is removed here.
        // Without this step the whole player object would be deactivated instead of only its
        // models.
        models.Remove(p.transform);
        foreach(Transform model in models){
            model.gameObject.SetActive(false);
        }
        p.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// A host runs both the server and a client, so it must stop the host; a plain client only
    /// disconnects itself.
    /// </summary>
    public void stopNet(){
        if(isServer){
            NetworkManager.singleton.StopHost();
        }
        else{
            NetworkManager.singleton.StopClient();
        }
    }

    /// <summary>
    /// Index 0 resumes play and 1 calls the Loader; any other index does nothing.
    /// </summary>
    public void pauseButtons(int i){
        switch(i){
            case 0:
                paused = false;
                break;
            case 1: 
                GetComponent<Loader>().load();
                break;
        }
    }

    void ui(){
        // Nothing is drawn until Start has found a local player.
        if(player!=null){
            
            

            GameObject stats = FindObjectOfType<Canvas>().transform.Find("Stats").gameObject;

            FindObjectOfType<Canvas>().transform.Find("ammo").GetComponent<TMPro.TextMeshProUGUI>().text = player.clip.ToString()+"/"+player.gun.pool.ToString();
            FindObjectOfType<Canvas>().transform.Find("funds").GetComponent<TMPro.TextMeshProUGUI>().text = "$ "+funds.ToString();
            FindObjectOfType<Canvas>().transform.Find("Relief").GetComponent<TMPro.TextMeshProUGUI>().text = Mathf.RoundToInt(relief).ToString();
            FindObjectOfType<Canvas>().transform.Find("WaveCounter").GetComponent<TMPro.TextMeshProUGUI>().text = "Wave: "+wave.ToString()+"/"+maxWaves;
            
            FindObjectOfType<Canvas>().transform.Find("PauseMenu").gameObject.SetActive(paused);
            FindObjectOfType<Canvas>().transform.Find("EnemyCounter").GetComponent<TMPro.TextMeshProUGUI>().text = "Enemies: "+(maxEnemies-killed).ToString();
            // Only models whose name matches the gun's type stay active, so the preview shows the
            // held gun.
            foreach(Transform gun in GameObject.Find("UIGuns/Models").transform){
                if(gun.name != player.gun.type){
                    gun.gameObject.SetActive(false);
                }
                else{
                    gun.gameObject.SetActive(true);
                }
            }
            
            stats.transform.Find("Name/Value").GetComponent<TMPro.TextMeshProUGUI>().text = player.gun.name;
            stats.transform.Find("Pow/Value").GetComponent<TMPro.TextMeshProUGUI>().text = player.gun.damage.ToString();
            // "G3" keeps three significant digits, so a rate of 0.16666 shows as 0.167.
            stats.transform.Find("FireRate/Value").GetComponent<TMPro.TextMeshProUGUI>().text = player.gun.fireRate.ToString("G3");
            stats.transform.Find("ClipSize/Value").GetComponent<TMPro.TextMeshProUGUI>().text = player.gun.mag.ToString();

        }
    }

    void debugEnd(){
        foreach(Enemy zomb in FindObjectsOfType<Enemy>()){
            Destroy(zomb.gameObject);
        }

        FindObjectOfType<PlayableDirector>().Play();
    }

    [ClientRpc]
    public void RpcAssignBullet(GameObject bullet, GameObject player){
        Player playerScript = player.GetComponent<Player>();
        Bullet bulletScript = bullet.GetComponent<Bullet>();
        bulletScript.owner = playerScript.gameObject;
        bulletScript.range = playerScript.gun.range;
        // Spread guns deal 80% damage per bullet, so a damage of 10 becomes 8.
        if(playerScript.gun.spread)
            bulletScript.damage = playerScript.gun.damage*.8f;
        else
            bulletScript.damage = playerScript.gun.damage;
    }

    [ClientRpc]
    public void RpcgameEnd(){
        
        FindObjectOfType<Store>().closeShop();
        FindObjectOfType<Canvas>().transform.Find("GameOver").gameObject.SetActive(true);
        FindObjectOfType<Canvas>().transform.Find("GameOver").GetComponent<Animator>().SetTrigger("end");
        gameOver = true;

    }

    /// <summary>
    /// Turns on the first round(health) children of HealthBar and hides the rest; a health of 2.6
    /// rounds to 3, so three pips show. bombCheck does the same for GrenadeBar.
    /// </summary>
    public void healthCheck(){
        int health = Mathf.RoundToInt(player.health);
        int count = 0;
        foreach(Transform i in GameObject.Find("HealthBar").transform){
            if(count<health){
                i.gameObject.SetActive(true);
            }
            else
            {
                i.gameObject.SetActive(false);
            }
            count++;
        }
    }

    public void bombCheck(){
        int bombs = Mathf.RoundToInt(player.bombs);
        int count = 0;
        foreach(Transform i in GameObject.Find("GrenadeBar").transform){
            if(count<bombs){
                i.gameObject.SetActive(true);
            }
            else{
                i.gameObject.SetActive(false);
            }
            count++;
        }
    }

    [Server]
    void waveCheck(){
        if(!NetworkServer.active){
            return;
        }
        
        if(relief<=0 && !holdOn){

            // amount caps how many enemies are alive at once, while maxEnemies is the wave total;
            // with 2 players that is 7 alive at once and 24 in all.
            int amount = 5 + netManager.numPlayers;
            
            maxEnemies = 12 * netManager.numPlayers;
            

            Enemy[] enemies = FindObjectsOfType<Enemy>();
            if(enemies.Length<amount){
                // Refills stop once the kills plus the living enemies reach the wave total, and a
                // batch is cut to what is left of it, so the total is never passed.
                if(killed+enemies.Length<maxEnemies){
                    // With 2 players, 3 alive and 20 killed, the batch is min(7-3, 24-20-3) = 1
                    // enemy.
                    int spawnCount = Mathf.Min(amount - enemies.Length, maxEnemies - killed - enemies.Length);
                    for(int i =0; i <spawnCount; i++){

                        // The integer Random.Range gives 20 to 24 and the sign factor is -1 or 1.
                        // Each enemy therefore appears 20 to 24 units from the local player on
                        // both the x and z axes, in one of four diagonal quadrants.
                        float x = Random.Range(20, 25) * (Random.Range(0,2)*2-1);
                        float y = Random.Range(20, 25) * (Random.Range(0,2)*2-1);

                        Vector3 spawnLoc = new Vector3(player.transform.position.x + x, player.transform.position.y, player.transform.position.z + y);
                        
                        SpawnZomb(spawnLoc);
                    }
                }
            }
            
            // Once kills reach maxEnemies, the last wave plays the cutscene and earlier waves get
            // an intermission.
            if(killed>=maxEnemies){
                if(wave==maxWaves){
                    RpcCutScene();
                }
                else
                    RpcIntermission();
            }
        }
    }

    void wait(){
            netManager.OnServerSceneChanged("Multiplayer");
    }

    [ClientRpc]
    void RpcCutScene(){

        GetComponent<PlayableDirector>().Play();
        gameOver = true;
    }

    [Server]
    void SpawnZomb(Vector3 vec){
        if(!NetworkServer.active){
            return;
        }

        // Spawns the prefab at index 2 of the room manager's spawnPrefabs list;
        // NetworkServer.Spawn makes the new enemy appear on every client.
        NetworkServer.Spawn(Instantiate(FindObjectOfType<NetworkRoomManager>().spawnPrefabs[2], vec, Quaternion.identity));
    }



    [ClientRpc]
    void RpcIntermission(){                             
                                    
                FindObjectOfType<Canvas>().transform.Find("WaveComplete").gameObject.SetActive(true);
                FindObjectOfType<Canvas>().transform.Find("Relief").gameObject.SetActive(true);
                // Each client opens a 30-second break and advances its own wave counter; waveCheck
                // holds off spawning until relief runs down again.
                relief = 30;
                killed = 0;
                wave ++;
    }
}
