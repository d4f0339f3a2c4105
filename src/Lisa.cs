/*
 * Enemy character that walks along the ground tilted to its slope and fires thunder balls on a
 * cooldown. When snow hits it, it freezes for three seconds and loses 10 health, and it reports
 * its death to GameController when its health runs out. Update drives facing, head, firing and
 * health; FixedUpdate applies velocity and tilt. Nothing here reverses moveX, so it keeps its sign
 * unless set from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Lisa : MonoBehaviour
{
    public bool IsCaptured;
    
   
    public Image BloodImage;
    public SpriteRenderer LisaHead;
    /// <summary>
    /// 0 is the frozen head, 1 faces right and 2 faces left, so at least three sprites are needed.
    /// </summary>
    public Sprite[] LisaHeadSprites;
    public LayerMask groundLayer;
    public float speed = 5f;
    private float BloodValue = 100f;

    [Header("Lisa's Skill")]
    public GameObject thunderBallPrefab;
    public float thunderBallSpeed = 1;
    public float thunderBallCooldown =1 ;
    private float thunderBallTimer;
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
            // If IsCaptured and isMoving are both set, the cooldown runs down twice per frame.
            GenerateThunderBall();
        }
        if (isMoving)
        {
            animator.SetBool("isRun",true);
            if (moveX > 0)
            {
                spriteRenderer.flipX = false;
                LisaHead.transform.localPosition = new Vector3(-0.03f, .298f, LisaHead.transform.localPosition.z);
                LisaHead.sprite = LisaHeadSprites[1];
            }
            else if (moveX < 0)
            {
                spriteRenderer.flipX = true;
                LisaHead.transform.localPosition = new Vector3(.044f, .315f, LisaHead.transform.localPosition.z);
                LisaHead.sprite = LisaHeadSprites[2];
            }
            else
            {
                LisaHead.transform.localPosition = new Vector3(-0.007f, .336f, LisaHead.transform.localPosition.z);
            }

            GenerateThunderBall();
        }

        // The fill is health over 100, e.g. 70 shows 0.7; a value at or below zero ends the
        // character here.
        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <=0)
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
            AdjustRotationToGround(200, 2);
        }
        
    }

    public void GetDamage(float damage)
    {
        BloodValue -= damage;
    }
    private void GenerateThunderBall()
    {
        // The timer starts at zero, so the first call fires at once and then every
        // thunderBallCooldown seconds.
        if (thunderBallTimer > 0)
        {
            thunderBallTimer -= Time.deltaTime;
        }

        if (thunderBallTimer <= 0)
        {
            GameObject thunderBall =
                Instantiate(thunderBallPrefab, transform.position + new Vector3(0, 0.2f, 0), Quaternion.identity);
            // The ball's speed is ten times thunderBallSpeed, so 10 by default.
            thunderBall.GetComponent<ThunderBall>().speed = thunderBallSpeed * 10;
            thunderBallTimer = thunderBallCooldown;
        }
    }
    
    bool AdjustRotationToGround(float rotateSpeed = 1, float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, detectRadius, groundLayer);
        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            float rotationAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotationAngle - 90 + plusAngle);
            // Rotates at most 200 * fixedDeltaTime degrees per step; a slope normal of
            // (-0.5,0.866) gives a 30 degree target.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation,
                rotateSpeed * Time.fixedDeltaTime);
            return true;
        }
        else
        {
            return false;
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
        
        LisaHead.sprite = LisaHeadSprites[0];
        
        isMoving = false;

        // Cancels a running thaw so each snow hit restarts the three-second freeze.
        StopAllCoroutines();

        StartCoroutine(StopIce());
        
        // Each freeze also costs 10 health, so ten snow hits end a full-health Lisa.
        BloodValue -= 10;
    }

    IEnumerator StopIce()
    {
        yield return new WaitForSeconds(3);
        isMoving = true;
        Ice.SetActive(false);
    }
}
