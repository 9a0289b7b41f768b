using UnityEngine;
using Mirror;

public class Explosive : NetworkBehaviour
{
    public bool exploding;
    public float radius = 5;
    public float damage = 100;

    [ClientRpc]
    public void RpcExplode()
    {
        // The flag makes a second call do nothing, so the blast hurts and destroys only once.
        if (exploding)
        {
            return;
        }
        exploding = true;
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            if (enemy.health > 0 && Vector3.Distance(enemy.transform.position, transform.position) <= radius)
            {
                enemy.rpchurt(damage, enemy.transform.position);
            }
        }
        foreach (Player player in FindObjectsOfType<Player>())
        {
            if (Vector3.Distance(player.transform.position, transform.position) <= radius)
            {
                // Players lose 1 whatever the damage field holds, and are pushed away from the
                // centre.
                player.hurt(1, player.transform.position - transform.position);
            }
        }
        NetworkServer.Destroy(gameObject);
    }
}
