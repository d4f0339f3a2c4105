/*
 * Runs a character with 100 health shown on BloodImage. While isMoving, it alternates two phases
 * in FixedUpdate: it slides at moveX times speed for MovingTime seconds while tilting to the
 * ground, then spins for RotationTime seconds. Update turns the sprite and swaps the head to face
 * the sign of moveX. Thunder balls spawn on a cooldown while moving or captured. Hitting Snow
 * freezes the character in Ice for 3 seconds and costs 10 health, and at 0 health it reports its
 * position to GameController and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Kafuka : MonoBehaviour
{   
    public bool IsCaptured;
    public float speed = 5f;
    /// <summary>
    /// Health on a 0 to 100 scale, lowered by GetDamage and each freeze.
    /// </summary>
    private float BloodValue = 100;
    public Image BloodImage;
    public SpriteRenderer KafukaHead;
    /// <summary>
    /// The code uses index 0 when frozen, 1 when facing right and 2 when facing left, so the array
    /// needs at least three sprites.
    /// </summary>
    public Sprite[] KafukaHeadSprites;
    public LayerMask groundLayer;
    //thunderBall
    [Header("Kafuka's Skill")]
	 public GameObject thunderBallPrefab;
     public float thunderBallSpeed = 1f;
     public float thunderBallCooldown = 1f;
    private float thunderBallTimer;
    // Skiing
    public bool isMoving = false;
    public float moveX = -1f;
    public float MovingTime = 3f;
    public float RotationTime = 3f;

    private Animator animator;
    public SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidbody2D;
    public GameObject Ice;
    //定时器
    float movingTimer;
    float rotationTimer;
    bool isRotating;
    void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        // Both phase timers start full, so the first moving phase lasts the whole MovingTime.
        movingTimer = MovingTime;
        rotationTimer = RotationTime;
    }

    void Update()
    {
        if(IsCaptured)
        {
            // When captured, this spins 10 degrees every rendered frame, so the spin rate follows
            // the frame rate.
            RotateUsingZAxis();
            // If the character is both captured and moving, GenerateThunderBall runs twice per
            // frame, and the cooldown runs down twice as fast.
            GenerateThunderBall();
        }
        if(isMoving)
        {
            animator.SetBool("isRun", true);
            if (moveX > 0)
            {
                spriteRenderer.flipX = false;
                KafukaHead.transform.localPosition = new Vector3(-0.022f,0.233f,KafukaHead.transform.localPosition.z);
                KafukaHead.sprite = KafukaHeadSprites[1];
                
            }
            else if (moveX < 0)
            {
                spriteRenderer.flipX = true;
                KafukaHead.transform.localPosition = new Vector3(-0.022f,0.233f,KafukaHead.transform.localPosition.z);
                KafukaHead.sprite = KafukaHeadSprites[2];
            }
            else
            {
                KafukaHead.transform.localPosition = new Vector3(-0.022f,0.233f,KafukaHead.transform.localPosition.z);
            }
             GenerateThunderBall();
        }

        // The bar fill is health over 100; after two snow hits health is 80 and the fill is 0.8.
        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <= 0)
        {
            GameController.Instance.GetCharacterDeath(transform.position);
            Destroy(gameObject);
        }
    }
    private void FixedUpdate() {
        // isRotating picks the phase: false means slide, true means spin.
        if(isMoving && !isRotating)
        {
            // Velocity is only written in the slide phase. During the spin phase the body keeps
            // whatever velocity physics leaves it.
            rigidbody2D.velocity = new Vector2(moveX * speed, rigidbody2D.velocity.y);
            //计数器
            if (movingTimer > 0)
            {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this counts
                // physics time.
                movingTimer -= Time.deltaTime;
                // Tilts toward the ground normal at up to 200 degrees per second, using a 2-unit
                // ray.
                AdjustRotationToGround(200, 2);
            }
            else
            {
                // The timer is refilled before switching so the next slide phase lasts the full
                // MovingTime.
                movingTimer = MovingTime;
                isRotating = true;
            }
        }
        else if (isMoving)
        {
            if (rotationTimer > 0)
            {
                rotationTimer -= Time.deltaTime;
                // The spin is 10 degrees per physics step; with a 0.02 s step that comes to 500
                // degrees per second.
                RotateUsingZAxis();
            }
            else
            {
                rotationTimer = RotationTime;
                isRotating = false;
            }
        }
    }
    private void RotateUsingZAxis()
    {
        transform.Rotate(0f, 0f, 10f); // 使物体绕局部Z轴旋转10度
    }     
    public void GetDamage(float damage)
    {
        BloodValue -= damage;
    }
    private void GenerateThunderBall()
    {
        // The cooldown counts down on each call and fires once it reaches 0 or below. Because it
        // starts at 0, the first call fires at once; with a cooldown of 1, the next fires after
        // about 1 second of calls.
        if (thunderBallTimer > 0)
		{
			thunderBallTimer -= Time.deltaTime;
		}
        if (thunderBallTimer <= 0)
		{   
            // The ball appears 0.2 units above the character and receives thunderBallSpeed through
            // its ThunderBall component.
            GameObject tmp = Instantiate(thunderBallPrefab, this.transform.position+new Vector3(0,0.2f,0), Quaternion.identity);
            tmp.GetComponent<ThunderBall>().speed = thunderBallSpeed;
            thunderBallTimer = thunderBallCooldown;
		}
    } 
    bool AdjustRotationToGround(float rotateSpeed,float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down,detectRadius, groundLayer);

        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            // The ground normal becomes a z angle: flat ground (0,1) gives a target of plusAngle,
            // and a normal of (0.5, 0.866) gives -30 degrees, tilting the right axis down the
            // slope.
            float rotateAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotateAngle - 90 + plusAngle);
            // Uses the fixed step because this is called from FixedUpdate, limiting each step's
            // turn to rotateSpeed times that step.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotateSpeed * Time.fixedDeltaTime);
            return true;
        }
        return false;
    }
    private void OnCollisionEnter2D(Collision2D other) {
        if(other.gameObject.tag == "Snow")
        {
            GetIce();
        }
    }
    public void GetIce()
    {
        Ice.SetActive(true);
        animator.SetBool("isRun", false);
        KafukaHead.sprite = KafukaHeadSprites[0];
        isMoving = false;
        // Cancelling coroutines stops a pending StopIce, so a fresh hit restarts the full 3-second
        // freeze instead of ending early.
        StopAllCoroutines();
        StartCoroutine(StopIce());
        BloodValue -= 10;
    }
    IEnumerator StopIce()
    {
        yield return new WaitForSeconds(3f);
        // After the freeze, movement turns on even if the character was not moving before the hit.
        isMoving = true;
        Ice.SetActive(false);
    }
}
