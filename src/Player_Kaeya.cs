/*
 * Player character that, while isMoving, walks steadily along moveX, tilts to the ground and jumps
 * on the up arrow when standing on ground. While IsCaptured, it throws a snowflake on each
 * cooldown. GetDamage lowers health and calls Death at zero, which hides and disables the body,
 * shows the death image, spawns the death effect through the assigned gameController, and destroys
 * the object three seconds later. Sounds come from one AudioSource, chosen by index from
 * audioClips.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player_Kaeya : MonoBehaviour
{
    public bool IsCaptured;
    
    public Image BloodImage;
    public GameObject DeathImage;
    public GameController gameController;
    public LayerMask GroundLayer;
    public float BombXPos = 0.1f;
    private float BloodValue = 100f;
    public float speed = 5f;
    public bool isMoving = true;
    public float moveX = -1;
    public float jumpPower = 10f;
    public float releaseSkillsCooldown = 1f;
    public float downRayDistance;



    [Header("Snow")] 
    public GameObject SnowFlakePrefab;
    public float increaseRate = 1f;
    public float decreaseRate = 1f;


    private Animator animator;
    public SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidbody2D;
    public SpriteRenderer KleeHead;
    public Sprite[] KleeHeadSprites;
    
    public AudioSource audioSource;
    /// <summary>
    /// Indexes used are 0 to 2 for throws, 3 for the jump, 4 to 6 for death and 7 and 8 for hurt,
    /// so nine clips are needed.
    /// </summary>
    public AudioClip[] audioClips;
    
    void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        
        
    }

    private float releaseSkillsTimer;
    private float keyInputValue;

    void Update()
    {
        if (IsCaptured)
        {
            releaseSkillsTimer += Time.deltaTime;
            // The timer counts up and resets to 0 after a throw, so with a cooldown of 1 one
            // snowflake leaves per second.
            if (releaseSkillsTimer>=releaseSkillsCooldown)
            {
                ReleaseSkills();
                releaseSkillsTimer = 0;
            }
        }
        if (isMoving)
        {
            animator.SetBool("isRun",true);
            if (moveX > 0)
            {
                spriteRenderer.flipX = false;
                KleeHead.sprite = KleeHeadSprites[1];
            }
            else if (moveX < 0)
            {
                spriteRenderer.flipX = true;
                KleeHead.sprite = KleeHeadSprites[2];
            }

            // Moves the transform here as well as setting velocity in FixedUpdate.
            transform.position += new Vector3(moveX, 0, 0) * speed * Time.deltaTime;
        }
        else
        {
            animator.SetBool("isRun",false);
            KleeHead.sprite = KleeHeadSprites[0];
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Jumps only if a ray of downRayDistance straight down hits GroundLayer, so there is
            // no jump in mid air.
            if (Physics2D.Raycast(transform.position,Vector2.down,downRayDistance,GroundLayer))
            {
                rigidbody2D.AddForce(Vector2.up*jumpPower,ForceMode2D.Impulse);
                audioSource.clip = audioClips[3];
                audioSource.Play();
            }
        }
    }

    void ReleaseSkills()
    {
        // An impulse of 23 to 25 to the right and 1.2 up; the throw always goes toward positive x,
        // whatever the facing.
        Vector2 launchForce = new Vector2(Random.Range(23f, 25f), 1.2f);
        Launch(launchForce);
        // Clip 0 plays half the time, and clips 1 and 2 a quarter of the time each.
        audioSource.clip = Random.Range(0, 2) == 1 ? audioClips[0] : (Random.Range(0, 2) == 1 ? audioClips[1] : audioClips[2]);
        audioSource.Play();
    }
    void FixedUpdate()
    {
        if (isMoving)
        {
            rigidbody2D.velocity =new Vector2(moveX * speed, rigidbody2D.velocity.y);
            
            AdjustRotationToGround(200,2,0);
        }
    }
    bool AdjustRotationToGround(float rotateSpeed = 1,float detectRadius = 1,float plusAngle=0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, detectRadius,GroundLayer);
        if (hit.collider!=null)
        {
            Vector2 normal = hit.normal;
            float rotationAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg-90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotationAngle-90+plusAngle);
            // Turns at most 200 degrees per second toward the slope; on flat ground the normal
            // (0,1) gives a target z of 0.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotateSpeed * Time.fixedDeltaTime);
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
        // 100 health is a full bar; two 10-point hits leave 0.8.
        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <= 0)
        {
            Death();
        }
        audioSource.clip = Random.Range(0, 2) == 1 ? audioClips[7]: audioClips[8];
        audioSource.Play();
    }
    
    private void Launch(Vector2 launchForce)
    {
        GameObject snowFlakeObj = Instantiate(SnowFlakePrefab, transform.position + new Vector3(0, 0.25f, 0), Quaternion.identity);
        Rigidbody2D body2D = snowFlakeObj.GetComponent<Rigidbody2D>();
        body2D.AddForce(launchForce,ForceMode2D.Impulse);
    }
    
    /// <summary>
    /// Ramps a single 0 to 1 value, shared by all keys, up while the key is held and back down when
    /// it is released; with increaseRate 1, half a second held gives 0.5.
    /// </summary>
    private float UpdateKeyInputValue(KeyCode key)
    {
        if (Input.GetKey(key))
        {
            keyInputValue += Time.deltaTime * increaseRate;
            keyInputValue = Mathf.Min(keyInputValue, 1f);
        }
        else
        {
            keyInputValue -= Time.deltaTime * decreaseRate;
            keyInputValue = Mathf.Max(keyInputValue, 0f);
        }
        return keyInputValue;
    }

    public void Death()
    {
        DeathImage.SetActive(true);
        isMoving = false;
        BloodImage.fillAmount = 0;
        gameController.GetCharacterDeath(transform.position);
        StartCoroutine(DeathCoroutine());
        // Disabling the collider, simulation and renderers hides the body while the object stays
        // alive for the coroutine.
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<Rigidbody2D>().simulated = false;
        GetComponent<SpriteRenderer>().enabled = false;
        KleeHead.enabled = false;
        // Same odds as the throw clips: clip 4 plays half the time, and clips 5 and 6 a quarter
        // each.
        audioSource.clip = Random.Range(0, 2) == 1 ? audioClips[4]: (Random.Range(0, 2) == 1? audioClips[5]:audioClips[6]);
        audioSource.Play();
    }
    IEnumerator DeathCoroutine()
    {
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }
}
