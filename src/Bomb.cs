/*
 * Makes a bomb count contacts with Ground- or Zombie-tagged objects and explode on each contact
 * from the second onward, killing zombies in range and pushing rigidbodies outward, then removes
 * the bomb on the fourth contact.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    public float explosionRadius = 5f;
    public float explosionForce = 100f;
    public ParticleSystem ExplosionPrefab;

    private int BounceCount = 0;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Ground" || other.gameObject.tag == "Zombie")
        {
            BounceCount++;
            // The first contact is only a bounce; contacts two, three and four each spawn the
            // effect and call Explode.
            if (BounceCount > 1)
            {
                Instantiate(ExplosionPrefab,transform.position,Quaternion.identity);
                Explode();
            }

            // Checked after the explosion, so the fourth contact still explodes before the bomb is
            // destroyed.
            if (BounceCount >= 4)
            {
                Destroy(gameObject);
            }
        }
    }

    void Explode()
    {
        // 获取爆炸范围内的所有碰撞体
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

        foreach (Collider2D hitCollider in hitColliders)
        {
            // 如果是地面或炸弹本身，则跳过
            if (hitCollider.tag == "Ground" || hitCollider.tag == "Bomb")
            {
                continue;
            }


            if (hitCollider.tag == "Zombie")
            {
                // Any Zombie-tagged collider must carry ZombieMovement; a zombie is killed here
                // and, if it has a Rigidbody2D, still pushed below.
                hitCollider.GetComponent<ZombieMovement>().GetDeath();
            }

            // 如果这个物体有Rigidbody2D（物理组件）
            Rigidbody2D rb = hitCollider.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                // 计算爆炸方向
                Vector2 direction = (hitCollider.transform.position - transform.position);
                // 施加物理作用力
                rb.AddForce(direction.normalized * explosionForce);
            }
        }
    }
}
