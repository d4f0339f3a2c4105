/*
 * Enemy character that patrols the ground, reversing at walls and tilting to the slope beneath it,
 * and freezes for three seconds when snow hits it. It reports its death to GameController once its
 * health reaches zero. Update turns it and sets its head; FixedUpdate applies velocity and tilt;
 * GetIce and StopIce clear and restore isMoving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Jean : MonoBehaviour
{
    public bool IsCaptured;
    public Image BloodImage;
    public SpriteRenderer JeanHead;
    /// <summary>
    /// Index 0 is the frozen head, 1 faces right and 2 faces left, so three sprites are required.
    /// </summary>
    public Sprite[] JeanHeadSprites;
    public LayerMask groundLayer;
    
    
    
    public float speed = 5f;
    private float BloodValue = 100f;
    public float moveX = -1;
    public bool isMoving = true;
    private Animator animator;
    public SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidbody2D;
    public GameObject Ice;
    void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (isMoving)
        {
            Patrol();
        }

        // 100 health is a full bar and 25 shows a quarter.
        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <= 0)
        {
            GameController.Instance.GetCharacterDeath(transform.position);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Does not clamp; Update reports the death on its next run.
    /// </summary>
    public void GetDamage(float damage)
    {
        BloodValue -= damage;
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



        animator.SetBool("isRun", true);
        if (moveX > 0)
        {
            spriteRenderer.flipX = false;
            JeanHead.transform.localPosition = new Vector3(-0.03f, .298f, JeanHead.transform.localPosition.z);
            JeanHead.sprite = JeanHeadSprites[1];
        }
        else if (moveX < 0)
        {
            spriteRenderer.flipX = true;
            JeanHead.transform.localPosition = new Vector3(.044f, .315f, JeanHead.transform.localPosition.z);
            JeanHead.sprite = JeanHeadSprites[2];
        }
        else
        {
            JeanHead.transform.localPosition = new Vector3(-0.007f, .336f, JeanHead.transform.localPosition.z);
        }
    }

    void FixedUpdate()
    {
        if (isMoving)
        {
            rigidbody2D.velocity = new Vector2(moveX * speed, rigidbody2D.velocity.y);
            // Rotates at most 200 degrees per second toward the slope of ground found within 2
            // units below.
            AdjustRotationToGround(200, 2);
        }
    }

    bool AdjustRotationToGround(float rotateSpeed = 1, float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, detectRadius, groundLayer);
        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            // On flat ground the normal (0,1) gives -90 here and a target z of 0, so the body
            // stands upright.
            float rotationAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotationAngle - 90 + plusAngle);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation,
                rotateSpeed * Time.fixedDeltaTime);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void GetIce()
    {
        Ice.SetActive(true);
        animator.SetBool("isRun", false);
        
        JeanHead.sprite = JeanHeadSprites[0];
        
        isMoving = false;

        // Cancels a pending thaw so a repeated hit restarts the full three seconds.
        StopAllCoroutines();

        StartCoroutine(StopIce());
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Snow")
        {
            GetIce();
        }

    }

    IEnumerator StopIce()
    {
        yield return new WaitForSeconds(3);
        Ice.SetActive(false);
        isMoving = true;
    }
}
