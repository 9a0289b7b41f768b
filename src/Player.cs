using UnityEngine;
using Mirror;

public class Player : NetworkBehaviour
{
    [SyncVar]
    public Gun gun;
    [SyncVar]
    public float health;
    public int bombs;
    public int clip;
    public Color playerColor;
    public string playerName;
    public float speed = 5;
    public float throwSpeed = 4;
    float cooldown;
    Director director;
    Store store;

    void Awake()
    {
        gun = Weapons.guns[0];
        clip = gun.mag;
        health = 3;
        bombs = 2;
        playerName = ((NetworkRoomManager)NetworkManager.singleton).playername;
    }

    void Start()
    {
        KeyBindings.load();
        director = FindObjectOfType<Director>();
        store = FindObjectOfType<Store>();
    }

    void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        if (Input.GetKeyDown(KeyBindings.kb["pause"]))
        {
            director.paused = !director.paused;
        }
        if (director.paused)
        {
            return;
        }
        Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        GetComponent<Rigidbody>().velocity = move * speed;
        if (move != Vector3.zero)
        {
            transform.LookAt(transform.position + move);
        }
        cooldown -= Time.deltaTime;
        bool trigger = gun.automatic ? Input.GetKey(KeyBindings.kb["shoot"]) : Input.GetKeyDown(KeyBindings.kb["shoot"]);
        if (trigger && cooldown <= 0 && clip > 0)
        {
            cooldown = gun.fireRate;
            clip--;
            CmdShoot();
        }
        if (Input.GetKeyDown(KeyBindings.kb["reload"]))
        {
            int loaded = Mathf.Min(gun.mag - clip, gun.pool);
            clip += loaded;
            gun.pool -= loaded;
        }
        if (Input.GetKeyDown(KeyBindings.kb["grenade"]) && bombs > 0)
        {
            bombs--;
            CmdThrow();
            director.bombCheck();
        }
        // Store.Shop flips activate on every call, so activate holds the state the next press asks for.
        if (Input.GetKeyDown(KeyBindings.kb["shop"]))
        {
            store.Shop(store.activate);
        }
    }

    [Command]
    void CmdShoot()
    {
        int count = gun.spread ? 3 : 1;
        for (int i = 0; i < count; i++)
        {
            // A spread gun fans its three bullets 5 degrees apart.
            Quaternion aim = Quaternion.Euler(0, (i - count / 2) * 5, 0) * transform.rotation;
            GameObject bullet = Instantiate(Resources.Load<GameObject>("Prefabs/Bullet"), transform.position + transform.forward, aim);
            NetworkServer.Spawn(bullet);
            director.RpcAssignBullet(bullet, gameObject);
        }
    }

    [Command]
    void CmdThrow()
    {
        GameObject bomb = Instantiate(Resources.Load<GameObject>("Prefabs/Bomb"), transform.position + transform.forward, transform.rotation);
        bomb.GetComponent<Rigidbody>().velocity = transform.forward * throwSpeed;
        NetworkServer.Spawn(bomb);
    }

    public void hurt(float damage, Vector3 direction)
    {
        bool alive = health > 0;
        health -= damage;
        GetComponent<Rigidbody>().velocity += direction.normalized * damage;
        if (isLocalPlayer)
        {
            director.healthCheck();
        }
        if (alive && health <= 0)
        {
            director.dead++;
            director.RpcDie(gameObject);
        }
    }

    [Command(ignoreAuthority = true)]
    public void CmdgunSwap()
    {
        foreach (Transform model in transform.Find("Guns"))
        {
            model.gameObject.SetActive(model.name == gun.type);
        }
    }
}
