using UnityEngine;

public class ThunderBall : MonoBehaviour
{
    public float speed = 1;
    public ParticleSystem deathEffect;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += new Vector3(1, 0f, 0f) * speed * Time.deltaTime;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Zombie")
        {
            other.GetComponent<ZombieMovement>().GetDeath();
            Instantiate(deathEffect, transform.position, Quaternion.identity).Play();
            Destroy(gameObject);
        }
    }
}
