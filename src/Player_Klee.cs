/*
 * Drives one playable character. While IsCaptured is set it launches objectToLaunch from the bomb
 * point every releaseSkillsCooldown seconds. While isMoving is set it runs horizontally at moveX *
 * speed, tilts to the ground below, and faces and places the bomb by direction. Touching a Snow
 * collider freezes it for 3 seconds, damage drains a 100-point health bar, and Death hides the
 * character and destroys it 3 seconds later unless the ice is showing. BedCar sets isMoving and
 * IsCaptured from outside to hold and release it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Player_Klee : MonoBehaviour
{
    public bool IsCaptured;
    public Image BloodImage;
    public GameObject DeathImage;
    public GameController gameController;
    public LayerMask GroundLayer;
    public float downRayDistance;
    public SpriteRenderer KleeHead;
    public Sprite[] KleeHeadSprites;
    public Transform Bomb;

    [Header("Bomb")] 
    public GameObject objectToLaunch;

    /// <summary>
    /// Health starts at 100 and is shown on BloodImage as BloodValue / 100.
    /// </summary>
    private float BloodValue = 100;
    private Animator animator;
    public SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidbody2D;
    public float BombXPos = 0.1f;
    public float speed = 5;
    public float jumpPower = 10;
    public bool isMoving = true;
    public float moveX = -1;
    public GameObject Ice;
    public AudioSource audioSource;
    public AudioClip[] audioClips;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (IsCaptured)
        {
            // The timer runs only while the character is captured, so the first launch comes one
            // full cooldown after capture.
            releaseSkillsTimer += Time.deltaTime;
            if (releaseSkillsTimer >= releaseSkillsCooldown)
            {
                ReleaseSkills();
                releaseSkillsTimer = 0f;
            }
        }
        
        if (isMoving)
        {
            animator.SetBool("isRun", true);
            if (moveX > 0)
            {
                spriteRenderer.flipX = false;
                KleeHead.sprite = KleeHeadSprites[1];
                Bomb.gameObject.SetActive(true);
                // The bomb sits on the side opposite the direction of travel: at -BombXPos when
                // moving right and at +BombXPos when moving left.
                Bomb.localPosition = new Vector3(-BombXPos, Bomb.localPosition.y, 0f);
            }
            else if (moveX < 0)
            {
                spriteRenderer.flipX = true;
                KleeHead.sprite = KleeHeadSprites[2];
                Bomb.gameObject.SetActive(true);
                Bomb.localPosition = new Vector3(BombXPos, Bomb.localPosition.y, 0f);
            }
        }
        else
        {
            animator.SetBool("isRun", false);
            KleeHead.sprite = KleeHeadSprites[0];
            Bomb.gameObject.SetActive(false);
        }
    }

    public float releaseSkillsCooldown = 1f;
    private float releaseSkillsTimer;

    public float increaseRate = 1f;
    public float decreaseRate = 1f;
    private float keyInputValue; // 用于保存当前的键盘输入值

    private void ReleaseSkills()
    {
        // The impulse always points right, between 23 and 25 in x, with a fixed 2.5 upward.
        Vector2 launchForce = new Vector2(Random.Range(23f, 25f), 2.5f);
        Launch(launchForce);
        // Random.Range(0, 2) returns 0 or 1, so clip 0 plays half the time and clips 1 and 2 a
        // quarter of the time each.
        audioSource.clip = Random.Range(0, 2) == 1 ? audioClips[0] :
            Random.Range(0, 2) == 1 ? audioClips[1] : audioClips[2];
        audioSource.Play();
    }

    /// <summary>
    /// Returns false and leaves the rotation unchanged when no GroundLayer collider lies within
    /// detectRadius below.
    /// </summary>
    private bool AdjustRotationToGround(float rotateSpeed, float detectRadius = 1.0f, float plusAngle = 0)
    {
        
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, detectRadius, GroundLayer);
        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;

            float angle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg;
            angle -= 90;

            // This works out to -atan2(nx, ny) + plusAngle: flat ground with normal (0, 1) gives
            // 0, and a normal of (0.5, 0.866) gives -30 degrees.
            Quaternion targetRotation = Quaternion.Euler(0, 0, -angle - 90 + plusAngle);

            // Turns at most rotateSpeed degrees per second of fixed time; FixedUpdate passes 200.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation,
                rotateSpeed * Time.fixedDeltaTime);
            return true;
        }
        else
        {
            return false;
        }
    }
    private void FixedUpdate()
    {
        // Every Snow collider overlapping this small circle calls GetIce again, and each call
        // starts its own 3-second thaw.
        foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 0.02f))
        {
            if (col.tag == "Snow")
            {
                GetIce();
            }
        }
        
        if (isMoving)
        {
            // Only x is set, so gravity and any vertical motion still act on y.
            rigidbody2D.velocity = new Vector2(moveX * speed, rigidbody2D.velocity.y);
            AdjustRotationToGround(200f, 2f);
        }
    }

    public void GetDamage(float damage)
    {
        BloodValue -= damage;
        // For example, 30 damage from full health leaves 70 and a fill of 0.7.
        BloodImage.fillAmount = BloodValue / 100;
        if (BloodValue <= 0)
        {
            Death();
        }
        audioSource.clip = Random.Range(0, 2) == 1 ? audioClips[6] : audioClips[7];
        audioSource.Play();
    }

    private void Launch(Vector2 launchForce)
    {
        GameObject launchedObject = Instantiate(objectToLaunch, Bomb.position, Quaternion.identity);
        launchedObject.GetComponent<Rigidbody2D>().AddForce(launchForce, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Ramps toward 1 at increaseRate per second while the key is held and back toward 0 at
    /// decreaseRate once it is released; with both rates at 1, a full press takes one second.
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
        StartCoroutine(DeathDelay(3));
        GetComponent<BoxCollider2D>().enabled = false;
        GetComponent<Rigidbody2D>().simulated = false;
        GetComponent<SpriteRenderer>().enabled = false;
        KleeHead.enabled = false;
        Bomb.gameObject.SetActive(false);
        
        audioSource.clip = Random.Range(0, 2) == 1 ? audioClips[4] : audioClips[5];
        audioSource.Play();
    }
    
    private IEnumerator DeathDelay(float time)
    {
        yield return new WaitForSeconds(time);
        // A frozen character is left in the scene instead of being destroyed.
        if (!Ice.activeSelf)
        {
            Destroy(gameObject);
        }
    }

    public void GetIce()
    {
        Ice.SetActive(true);
        animator.SetBool("isRun", false);
        KleeHead.sprite = KleeHeadSprites[0];
        isMoving = false;
        StartCoroutine(StopIce());
    }

    private IEnumerator StopIce()
    {
        yield return new WaitForSeconds(3);
        isMoving = true;
        Ice.SetActive(false);
    }
}
