/*
 * Lives at most MaxLifeTime seconds; on hitting Ground it plays Explosion, hides its sprite and
 * destroys itself one second later so the particles can show.
 */
using System.Collections;
using UnityEngine;

public class SnowFlake : MonoBehaviour
{
    public float MaxLifeTime = 5;
    
    public ParticleSystem Explosion;
    
    private void Start()
    {
        // Stopped at start so that the effect plays only on impact.
        Explosion.Stop();
    }

    private void Update()
    {
        MaxLifeTime -= Time.deltaTime;
        if (MaxLifeTime <= 0)
            Destroy(gameObject);
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Ground")
        {
            Explosion.Play();
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            StartCoroutine(DestroySnowFlake());
        }
    }
    
    private IEnumerator DestroySnowFlake()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
