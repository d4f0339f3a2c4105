/*
 * Enemy character that patrols the ground, turns to follow its slope and fires fire chickens on a
 * cooldown. It freezes for three seconds when hit by snow and reports its death to GameController
 * when its health runs out. Update handles turning, the head sprite, firing and health;
 * FixedUpdate sets velocity and tilt; GetIce and StopIce switch isMoving off and back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Diluc : MonoBehaviour
{
    public bool IsCaptured;
    public Image BloodImage;
    public SpriteRenderer DilucHead;
    /// <summary>
    /// Index 0 is the frozen head, 1 faces right and 2 faces left, so at least three sprites are
    /// needed.
    /// </summary>
    public Sprite[] DilucHeadSprites;
    public LayerMask groundLayer;
    public float speed = 5f;
    private float BloodValue = 100f;

    [Header("Diluc's Skill")]
    public GameObject fireChickenPrefab;
    public float fireChickenSpeed = 1.5f;
    public float fireChickenCooldown = 1f;
    private float fireChickenTimer;
    private Animator animator;
    public SpriteRenderer spriteRenderer;

    public float moveX = -1;
    public bool isMoving = true;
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
        if (IsCaptured)
        {
            // When IsCaptured and isMoving are both set, GenerateFireChicken runs twice this frame
            // and its timer counts down twice as fast.
            GenerateFireChicken();
        }
        if (isMoving)
        {
            
            Patrol();
            GenerateFireChicken();
        }

        // Health 100 is a full bar and 40 shows 0.4. Damage is not clamped, so the check below
        // catches any value at or under zero.
        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <= 0)
        {
            GameController.Instance.GetCharacterDeath(transform.position);
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {
        if (isMoving)
        {
            rigidbody2D.velocity = new Vector2(moveX * speed, rigidbody2D.velocity.y);
            // Turns at most 200 degrees per second toward the slope of ground found within 2 units
            // below.
            AdjustRotationToGround(200, 2);
        }
    }

    bool AdjustRotationToGround(float rotateSpeed = 1, float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, detectRadius, groundLayer);
        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            // On flat ground the normal (0,1) gives -90 here and a target z of 0; a normal of
            // (-0.5,0.866) gives -120 and a 30 degree tilt.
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

    public void GetDamage(float damage)
    {
        BloodValue -= damage;
    }

    private void GenerateFireChicken()
    {
        // The timer starts at zero, so the first call spawns at once and later calls wait
        // fireChickenCooldown seconds.
        if (fireChickenTimer > 0)
        {
            fireChickenTimer -= Time.deltaTime;
        }

        if (fireChickenTimer <= 0)
        {
            GameObject fireChicken =
                Instantiate(fireChickenPrefab, transform.position + new Vector3(0, 0.2f, 0), Quaternion.identity);
            // The same random value sets the chicken's patrol step and its launch speed; for
            // example, 3 gives a start of 30 units per second.
            float fireChickenMoveX = Random.Range(2f, 5f);
            fireChicken.GetComponent<FireChicken>().moveX = fireChickenMoveX;
            fireChicken.GetComponent<Rigidbody2D>().velocity = new Vector2(fireChickenMoveX*10, 0);
            
            fireChickenTimer = fireChickenCooldown;
        }
    }

    void Patrol()
    {
        // Casts 0.2 units along moveX from a point 0.5*moveX ahead and 0.2 up; hitting groundLayer
        // there reverses direction.
        RaycastHit2D res = Physics2D.Raycast(
            transform.position + Vector3.up * 0.2f + new Vector3(0.5f, 0, 0) * moveX,
            new Vector2(moveX, 0), 0.2f, groundLayer);
        if (res.collider!=null)
        {
           
            moveX *= -1;
        }

        

        animator.SetBool("isRun", true);
        
        if (moveX>0)
        {
            spriteRenderer.flipX = false;
            DilucHead.transform.localPosition = new Vector3(-0.046f, .31f, DilucHead.transform.localPosition.z);
            DilucHead.sprite = DilucHeadSprites[1];
            
        }
        else if (moveX<0)
        {
            spriteRenderer.flipX = true;
            DilucHead.transform.localPosition = new Vector3(.079f, .319f, DilucHead.transform.localPosition.z);
            DilucHead.sprite = DilucHeadSprites[2];
        }
        else
        {
            DilucHead.transform.localPosition = new Vector3(.049f, .369f, DilucHead.transform.localPosition.z);
        }
        
        
        
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Snow")
        {
            GetIce();
        }

    }

    public void GetIce()
    {
        Ice.SetActive(true);
        animator.SetBool("isRun", false);
        
        DilucHead.sprite = DilucHeadSprites[0];
        isMoving = false;

        // Stops an earlier thaw so repeated snow hits restart the three-second freeze.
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
