/*
 * Drives to the right on physics steps and tilts to the ground until a Player comes within 2
 * units. It then attaches to that player's SnowMonster, provided that monster has no lawnMower
 * yet. On attaching it records itself there, sets state 2, plays its sound, and stops driving.
 * From then on it copies the position and rotation of the monster's CaptureTransform every frame.
 */
using UnityEngine;

public class LawnMower : MonoBehaviour
{
    public Rigidbody2D rb;
    public float speed = 5f;
    public LayerMask groundLayer;
    public bool isCaptured;
    public AudioSource audioSource;
    Transform CaptureTransform;
    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any rb assigned in the inspector with this object's own Rigidbody2D.
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if(isCaptured)
        {
            // While attached, the mower follows CaptureTransform exactly and returns before ground
            // tilting and detection run.
            transform.position = CaptureTransform.position;
            transform.rotation = CaptureTransform.rotation;
            return;
        }
        AdjustRotationToGround(200,5);
        DetectPlayer(2);
    }
     private void FixedUpdate()
    {
        if(isCaptured) {return;}
        // Only x is driven; a positive speed moves right, and the kept y velocity lets gravity
        // act.
        rb.velocity = new Vector2(speed, rb.velocity.y);
    }
     void DetectPlayer(float detectionRadius)
    {
        // 检测玩家是否接近
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, detectionRadius);

        foreach (Collider2D col in colliders)
        {
            if (col.CompareTag("Player"))
            {
                // The null check lets only one mower claim a monster; a second mower in range
                // keeps driving.
                if (col.gameObject.GetComponent<SnowMonster>().lawnMower == null)
                {
                    audioSource.Play();
                    col.gameObject.GetComponent<SnowMonster>().lawnMower = this.gameObject;
                    col.gameObject.GetComponent<SnowMonster>().MonsterState = 2;
                    CaptureTransform = col.gameObject.GetComponent<SnowMonster>().CaptureTransform;
                    // Once set, isCaptured is never cleared here, so the mower stays attached.
                    isCaptured = true;
                }
            }
        }
    }
    bool AdjustRotationToGround(float rotateSpeed,float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down,detectRadius, groundLayer);

        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            float rotateAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotateAngle - 90 + plusAngle);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotateSpeed * Time.fixedDeltaTime);
            return true;
        }
        return false;
    }
}
