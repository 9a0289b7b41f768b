/*
 * Flies a server-driven projectile in a straight line and applies its hit to whatever it strikes.
 * The velocity is set once at spawn, and each server frame sweeps a ray over the distance moved
 * since the last frame, so fast bullets can't skip thin targets. Players, enemies, explosives and
 * loose rigidbodies each get their own reaction, and the shooter is ignored. The bullet is
 * destroyed after its first hit unless its owner's gun grants penetration, or once it travels
 * beyond range.
 */
using UnityEngine;
using Mirror;

public class Bullet : NetworkBehaviour
{
    public GameObject owner;
    public float range;
    private Vector3 lastPos;
    public float damage;
    bool penetration;
    private float speed = 20;
    Rigidbody rb;
    Vector3 start;

    // Start is called before the first frame update
    void Start()
    {
        if(isServer){
            // Read only on the server, since only the server resolves hits; this expects owner to
            // carry a Player.
            penetration = this.owner.GetComponent<Player>().gun.penetration;
        }
        start = transform.position;
        lastPos = transform.position;
        rb = GetComponent<Rigidbody>();
        rb.velocity = transform.forward * speed;
        transform.LookAt(transform.position + rb.velocity);
    }
    
    // Update is called once per frame
    void Update()
    {
        if(isServer){
            raycheck();
            // Updated after raycheck so the next ray covers exactly the segment moved since this
            // frame.
            lastPos = transform.position;
            // This is a straight-line distance from the spawn point, so a range of 10 at speed 20
            // ends the bullet after about half a second.
            if(Vector3.Distance(start,transform.position) > range){
                Die();
            }
        }
    }
    
    [Server]
    void Die(){
        NetworkServer.Destroy(gameObject);
    }
    
    [Server]
    void raycheck(){
        // This fixed value drives the player hurt and the rigidbody push, while enemies take the
        // damage field instead.
        float _damage = 1f;

        RaycastHit hit;
        // The return value is unused, so hit.transform stays null when nothing lies on this
        // frame's segment.
        Physics.Raycast(lastPos,transform.position - lastPos, out hit, Vector3.Distance(lastPos, transform.position));
            
        if(hit.transform != null && hit.transform.gameObject != owner){
            // if player, damage player
            if(hit.transform.GetComponent<Player>()){
                hit.transform.GetComponent<Player>().hurt(_damage, (transform.position-hit.point));
                GameObject blood = Instantiate(Resources.Load<GameObject>("Prefabs/Blood"),hit.point,Quaternion.identity);
                blood.transform.LookAt(hit.point + hit.normal * 5);
                NetworkServer.Spawn(blood, this.connectionToClient);
            }
            // if enemy, damage enemy
            else if(hit.transform.GetComponent<Enemy>()){
                if(hit.transform.GetComponent<Enemy>().health > 0){
                    hit.transform.GetComponent<Enemy>().rpchurt(damage, hit.point);
                    GameObject blood = Instantiate(Resources.Load<GameObject>("Prefabs/Blood"),hit.point,Quaternion.identity);
                    blood.transform.LookAt(hit.point + hit.normal * 5);
                    NetworkServer.Spawn(blood, this.connectionToClient);
                }
            }
            // if bomb, then explode
            else if(hit.transform.GetComponent<Explosive>()){
                if(!hit.transform.GetComponent<Explosive>().exploding){
                    hit.transform.GetComponent<Explosive>().RpcExplode();
                }
            }
            // if rigidbody, add power
            else if(hit.transform.GetComponent<Rigidbody>()){
                hit.transform.GetComponent<Rigidbody>().velocity += transform.forward * _damage;
                // Pushing a loose rigidbody always stops the bullet, even with penetration.
                penetration = false;
            }
            
            if(!penetration){
                Die();
            }
        }
    }
}
