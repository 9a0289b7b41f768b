using UnityEngine;
using Mirror;

public class Bomb : Explosive
{
    private float timer = 2.5f;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The countdown runs only on the server, so clients never trigger the explosion
        // themselves.
        if(isServer){ //will only happen on the server
            timer -= 1 * Time.deltaTime;
            if(timer <= 0){
                // Called every frame once the timer is spent.
                RpcExplode();
            }
        }
    }
}
