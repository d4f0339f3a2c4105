/*
 * Projectile spawned by Diluc that walks along the ground and reverses at walls, and bursts into a
 * particle effect and is destroyed on touching a Zombie. It freezes for three seconds when hit by
 * snow and floats straight up once JeanPower sets isUping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class FireChicken : MonoBehaviour
{public ParticleSystem deathEffect;
    public LayerMask groundLayer;
    public GameObject Ice;
    /// <summary>
    /// Diluc overwrites this with a value from 2 to 5 at spawn.
    /// </summary>
    public float moveX = 1.6f;
    private bool isMoving = true;
    
    private SpriteRenderer spriteRenderer;

    private Rigidbody2D rigidbody2D;

    public bool isUping;
    void Awake()
    {
        
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (isMoving)
        {
            Patrol();
        }

        if (isUping)
        {
            // With gravity and simulation off, the direct position change raises it 2 units per
            // second, while Patrol still shifts it sideways whenever isMoving is set.
            rigidbody2D.gravityScale = 0;
            rigidbody2D.simulated = false;
            transform.position += new Vector3(0, 1, 0) * 2 * Time.deltaTime;
        }
    }

    void Patrol()
    {
        RaycastHit2D res = Physics2D.Raycast(
            transform.position + Vector3.up * 0.2f + new Vector3(0.5f, 0, 0) * moveX,
            new Vector2(moveX, 0), 0.2f, groundLayer);
        if (res.collider != null)
        {
            moveX *= -1;
        }

        if (moveX > 0)
        {
            spriteRenderer.flipX = true;
        }
        else if (moveX < 0)
        {
            spriteRenderer.flipX = false;
        }

        // Moves 2*moveX units per second; moveX 3 gives 6.
        transform.position += new Vector3(moveX, 0, 0) * 2 * Time.deltaTime;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Zombie")
        {
            Debug.Log("Zombie");
            Instantiate(deathEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
          

        }else if (other.gameObject.tag == "Snow")
        {
            GetIce();
        }
    }
    public void GetIce()
    {
        Ice.SetActive(true);
        isMoving = false;
        // Stops an earlier thaw so a second snow hit restarts the three-second freeze.
        StopAllCoroutines();
        StartCoroutine(StopIce());
    }
    IEnumerator StopIce()
    {
        yield return new WaitForSeconds(3);
        isMoving = true;
        Ice.SetActive(false);
    }

}
