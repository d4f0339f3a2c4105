/*
 * Exit door that closes when a player enters its trigger and, over three seconds, pulls that
 * player in while shrinking it to nothing. It then hides the player and sets GameController's
 * isVictory flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Door : MonoBehaviour
{
    private Animator animator;
    private bool canAbsorb = false;
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player1" || other.tag == "Player2")
        {
            animator.SetBool("isClosed",true);
            
            canAbsorb = true;
        }
        if (canAbsorb && (other.tag == "Player1" || other.tag == "Player2"))
        {
            StartCoroutine(AbsorbCharacters(other.transform, 3));
        }
    }

    IEnumerator AbsorbCharacters(Transform character, float time)
    {
        character.GetComponent<Rigidbody2D>().velocity = (Vector2.zero);
        character.GetComponent<Rigidbody2D>().gravityScale = 0;
        // With velocity zeroed, gravity off and its collider disabled, gravity and collisions no
        // longer act on the character while the loop moves it.
        character.GetComponent<Collider2D>().enabled = false;
        float timer = 0;
        Vector3 originalScale = character.localScale;
        while (timer < time)
        {
            timer += Time.deltaTime;
            character.localScale = Vector3.Lerp(originalScale, Vector3.zero, timer / time);
            // Each frame lerps from the current position, so the pull eases in. Lerp clamps its
            // fraction, so at timer >= time the scale is zero; at 1.5 s the scale is half.
            character.transform.position = Vector3.Lerp(character.position, transform.position, timer / time);
            
            yield return null;
        }
        
        character.gameObject.SetActive(false);
        GameController.Instance.isVictory = true;
    }
}
