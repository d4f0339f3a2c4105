/*
 * Runs a character with 100 health shown on BloodImage. While isMoving, it pushes at moveX times
 * speed for MovingTime seconds, then spends one physics step spawning a thunder ball and refilling
 * the timer. It tilts toward the ground on every physics step, whether moving or not. While
 * IsCaptured, it spawns a thunder ball every releaseSkillsCooldown seconds. Hitting Snow freezes
 * it in Ice for 3 seconds and costs 10 health, and at 0 health it reports its position to
 * GameController and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Qingque : MonoBehaviour
{   
    public bool IsCaptured;
    public float speed = 5f;
    private float BloodValue = 100;
    public Image BloodImage;
    public SpriteRenderer QingqueHead;
    /// <summary>
    /// The code uses index 0 when frozen, 1 when facing right and 2 when facing left, so at least
    /// three sprites are needed.
    /// </summary>
    public Sprite[] QingqueHeadSprites;
    public LayerMask groundLayer;
    //thunderBall
    [Header("Qingque's Skill")]
	 public GameObject thunderBallPrefab;
    // Skiing
    public bool isMoving;
    public float moveX = -1f;
    public float MovingTime = 3f;

    private Animator animator;
    public SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidbody2D;
    public GameObject Ice;
    //定时器
    float movingTimer;
    /// <summary>
    /// This starts at 4, above the default cooldown of 2, so the first captured frame fires at
    /// once.
    /// </summary>
    float releaseSkillsTimer = 4;
    public float releaseSkillsCooldown = 2;
    void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        movingTimer = MovingTime;
    }

    void Update()
    {
        if(IsCaptured)
        {
            // The timer counts up and is reset to 0 after each shot, so any overshoot past the
            // cooldown is dropped.
            releaseSkillsTimer+=Time.deltaTime;
            if(releaseSkillsTimer >=releaseSkillsCooldown)
            {
                GenerateThunderBall();
                releaseSkillsTimer = 0;
            }
        }
        if(isMoving)
        {
            animator.SetBool("isRun", true);
            if (moveX > 0)
            {
                spriteRenderer.flipX = false;
                QingqueHead.transform.localPosition = new Vector3(-0.037f,0.27f,QingqueHead.transform.localPosition.z);
                QingqueHead.sprite = QingqueHeadSprites[1];
                
            }
            else if (moveX < 0)
            {
                spriteRenderer.flipX = true;
                QingqueHead.transform.localPosition = new Vector3(-0.037f,0.27f,QingqueHead.transform.localPosition.z);
                QingqueHead.sprite = QingqueHeadSprites[2];
            }
            else
            {
                QingqueHead.transform.localPosition = new Vector3(-0.037f,0.27f,QingqueHead.transform.localPosition.z);
            }
        }

        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <= 0)
        {
            GameController.Instance.GetCharacterDeath(transform.position);
            Destroy(gameObject);
        }
    }
    private void FixedUpdate() {
        if(isMoving)
        {
            // In Time.deltaTime returns the fixed step here. On the step the timer runs out,
            // velocity is not written; a ball spawns instead and the timer refills, giving one
            // ball per MovingTime cycle.
            if (movingTimer > 0)
            {
                rigidbody2D.velocity = new Vector2(moveX * speed, rigidbody2D.velocity.y);
                movingTimer -= Time.deltaTime;
            }
            else
            {
                movingTimer = MovingTime;
                GenerateThunderBall();
            }
        }
        // Tilts toward the ground at up to 200 degrees per second with a 2-unit ray, even while
        // frozen.
        AdjustRotationToGround(200, 2);
    }
    public void GetDamage(float damage)
    {
        BloodValue -= damage;
    }
    private void GenerateThunderBall()
    {
         // The ball spawns 10 units right and 10 up, then becomes a child, so it moves and rotates
         // with the character afterwards.
         GameObject tmp  = Instantiate(thunderBallPrefab, this.transform.position+new Vector3(10,10,0), Quaternion.identity);
         tmp.transform.parent = transform;
    } 
    bool AdjustRotationToGround(float rotateSpeed,float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down,detectRadius, groundLayer);

        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            // Flat ground with normal (0,1) gives a target z of plusAngle; a normal of (0.5,
            // 0.866) gives -30 degrees, tilting down the slope.
            float rotateAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotateAngle - 90 + plusAngle);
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
        QingqueHead.sprite = QingqueHeadSprites[0];
        isMoving = false;
        // Cancelling coroutines stops a pending StopIce, so a repeat hit restarts the full
        // 3-second freeze.
        StopAllCoroutines();
        StartCoroutine(StopIce());
        // Each freeze costs 10 health on top of any GetDamage calls.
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
