using UnityEngine;
using Mirror;

public class Enemy : NetworkBehaviour
{
    public float health = 100;
    public float speed = 2;
    public float reach = 1.5f;
    float cooldown;

    // Walks toward the nearest living player and hurts it once a second within reach.
    void Update()
    {
        // Only the server moves enemies, and a dead enemy stays still.
        if (!isServer || health <= 0)
        {
            return;
        }
        Player target = null;
        float nearest = float.MaxValue;
        foreach (Player p in FindObjectsOfType<Player>())
        {
            float distance = Vector3.Distance(p.transform.position, transform.position);
            // Dead players are skipped, and on a tie the first player found stays the target.
            if (p.health > 0 && distance < nearest)
            {
                target = p;
                nearest = distance;
            }
        }
        // The cooldown runs down even with no target, so the first hit in reach lands at once;
        // after that, hits come at most once a second.
        cooldown -= Time.deltaTime;
        if (target == null)
        {
            return;
        }
        if (nearest > reach)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
        }
        else if (cooldown <= 0)
        {
            cooldown = 1;
            target.hurt(1, target.transform.position - transform.position);
        }
    }

    public void rpchurt(float damage, Vector3 point)
    {
        // Only the hit that takes health across zero counts the kill and destroys, so overkill is
        // counted once.
        bool alive = health > 0;
        health -= damage;
        if (alive && health <= 0)
        {
            FindObjectOfType<Director>().killed++;
            NetworkServer.Destroy(gameObject);
        }
    }
}
