/*
 * A coroutine started in Start spawns bullets in pairs mirrored about angle zero and widens the
 * spread each interval, while the emitter itself spins a full turn per second.
 */
using System.Collections;
using UnityEngine;

public class BulletController : MonoBehaviour
{
    public GameObject BulletPrefab;
    public float speed = 20f;
    public float spawnInterval = 1f;
    public float angleIncrement = 10f;

    private float currentAngle;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SpawnBulletRoutine());
    }

    private IEnumerator SpawnBulletRoutine()
    {
        while (true)
        {
            SpawnBullet(currentAngle);
            SpawnBullet(-currentAngle);

            // The angle grows without bound: 0 and 0, then 10 and -10, then 20 and -20 degrees
            // with the default step.
            currentAngle += angleIncrement;

            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void SpawnBullet(float angle = 0)
    {
        if (BulletPrefab != null)
        {
            GameObject bullet = Instantiate(BulletPrefab, transform.position, Quaternion.Euler(0f, 0f, angle));
            // Nudges the new bullet one frame's travel ahead, along the emitter's up vector for
            // head bullets and along its right vector otherwise.
            if (bullet.GetComponent<Bullet>().isHead)
            {
                bullet.transform.Translate(transform.up * speed * Time.deltaTime);
            }
            else
            {
                bullet.transform.Translate(transform.right * speed * Time.deltaTime);
            }
            
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.forward, 360 * Time.deltaTime);
    }
}
