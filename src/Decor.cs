/*
 * Makes a kinematic body dynamic when struck by anything not tagged Decoration, so decor stays put
 * until disturbed.
 */
using UnityEngine;

public class Decor : MonoBehaviour
{
    void OnCollisionEnter(Collision collision){
        if(!collision.gameObject.CompareTag("Decoration")){
            if(GetComponent<Rigidbody>().isKinematic){
                GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    }
}
