/*
 * Falling item that, on hitting the ground or a player, damages the player unless its ItemStyle
 * spares that one and shows its particle effect on a hit. It then hides itself and is destroyed
 * one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DaWeiItem : MonoBehaviour
{
    public ParticleSystem deathEffect;
    /// <summary>
    /// 0 hurts both players, 1 spares Player1 and 2 spares Player2.
    /// </summary>
    [Range(0, 2)]
    public int ItemStyle;
    void Start()
    {
        deathEffect.Stop();
        deathEffect.gameObject.SetActive(false);
    }

    void Update()
    {
        
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Ground" || other.gameObject.tag == "Player1" || other.gameObject.tag == "Player2")
        {
            
            if (other.gameObject.tag == "Player1"&& ItemStyle != 1)
            {
                other.gameObject.GetComponent<Player_Klee>().GetDamage(10);
                deathEffect.gameObject.SetActive(true);
                deathEffect.Play();
            
            }
            else if (other.gameObject.tag == "Player2" && ItemStyle != 2)
            {
                other.gameObject.GetComponent<Player_Kaeya>().GetDamage(10);
                deathEffect.gameObject.SetActive(true);
                deathEffect.Play();
                
            }
            
            // Hiding the sprite and stopping physics, instead of destroying now, keeps the object
            // alive through the one-second wait so the effect can play. A ground hit ends the item
            // the same way but with no effect.
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            gameObject.GetComponent<Rigidbody2D>().simulated = false;
            StartCoroutine(DestroyDaWeiItem());
            
        }

    }

    private IEnumerator DestroyDaWeiItem()
    {
        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }
}
