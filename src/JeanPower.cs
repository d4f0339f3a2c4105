/*
 * Updraft zone that pushes players inside upward at 10 units per second on each physics step and
 * deals 3 damage on each entry. Fire chickens that enter start floating up.
 */
using UnityEngine;

public class JeanPower : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Player1" || other.tag == "Player2")
        {
            Rigidbody2D rigidbody2D = other.gameObject.GetComponent<Rigidbody2D>();
            // Keeps the horizontal speed and replaces only the vertical part.
            rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, 10);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player1")
        {
            other.gameObject.GetComponent<Player_Klee>().GetDamage(3);
        }

        if (other.tag == "Player2")
        {
            other.gameObject.GetComponent<Player_Kaeya>().GetDamage(3);
        }

        if (other.tag== "FireChicken")
        {
            // Only the flag is set here; FireChicken's Update does the rising.
            other.gameObject.GetComponent<FireChicken>().isUping = true;
        }
    }
}
