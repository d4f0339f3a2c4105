/*
 * Moves this object down along its local down axis at speed units per second and destroys it on
 * any physics frame it touches something tagged Ground.
 */
using UnityEngine;
public class Flying_Zombie : MonoBehaviour
{   
    public float speed =  5;

    // Update is called once per frame
    void Update()
    {
        transform.Translate(Vector3.down*speed*Time.deltaTime);
    }
    void OnCollisionStay2D(Collision2D other) {
        if(other.gameObject.tag=="Ground")
        {
            Destroy(this.gameObject);
        }
    }
        
}
