/*
 * Drives an enemy that walks back and forth, turning when a short ray ahead hits the ground layer,
 * and launches a random prefab from its head every itemCooldown seconds while moving. Health feeds
 * a fill image and, at zero or below, reports the position to GameController and destroys the
 * object. A Snow-tagged collision freezes it for three seconds, halting walking and launching, and
 * costs 10 health. Patrol keeps the sprite, head and launch direction matched to moveX.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DaWei : MonoBehaviour
{
    public Image BloodImage;
    public SpriteRenderer DaWeiHead;
    public Sprite[] DaWeiHeadSprites;

    /// <summary>
    /// Health on a 0 to 100 scale; Update divides by 100 for the image fill, e.g. 35 gives 0.35.
    /// </summary>
    private float BloodValue = 100f;
    public LayerMask groundLayer;

    [Header("DaWei's Skill")]
    public GameObject[] itemPrefab;   // 可发射的物品
    public float itemCooldown = 1f;   // 发射冷却时间

    public Vector2 itemForce = new Vector2(1, 1);

    private float itemTimer;
    /// <summary>
    /// Starts at 1 and Patrol only flips its sign, so it stays 1 or -1; it sets the ray origin, ray
    /// direction and walking direction.
    /// </summary>
    private float moveX = 1;

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidbody2D;

    private bool isMoving = true;
    public GameObject Ice;
    // Start is called before the first frame update
    void Awake()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (isMoving)
        {
            Patrol();
            GenerateItem();
        }
       
        BloodImage.fillAmount = BloodValue / 100f;
        // Checked every frame, even while frozen, so damage from GetDamage or GetIce can end the
        // character while it stands still.
        if(BloodValue <= 0f)
        {
            GameController.Instance.GetCharacterDeath(transform.position);
            Destroy(gameObject);
        }
    }

    public void GetDamage(float damage)
    {
        BloodValue -= damage;
    }

    void GenerateItem()
    {
        // The timer starts at zero, so the first item launches on the first moving frame; it only
        // counts down while moving, so a freeze pauses it.
        if (itemTimer > 0)
        {
            itemTimer -= Time.deltaTime;
        }

        if (itemTimer <= 0)
        {
            // 创建物品，放置在头顶上
            int Index = Random.Range(0, itemPrefab.Length);
            Vector3 itemInitialPosition = transform.position + new Vector3(0, 0.2f, 0);
            GameObject item = Instantiate(itemPrefab[Index], itemInitialPosition, Quaternion.identity);
            Debug.Log(item);
            // 激活物品
            item.SetActive(true);

            // 获取物品的 Rigidbody2D 组件
            Rigidbody2D itemRigidbody = item.GetComponent<Rigidbody2D>();

            // 基于施加力
            itemRigidbody.AddForce(itemForce, ForceMode2D.Impulse);  // 施加一个初始推力

            // 重置发射计时器
            itemTimer = itemCooldown;
        }
    }

    void Patrol()
    {
        // The ray starts 0.2 up and 0.5 ahead and reaches 0.2 further, so ground-layer geometry
        // within about 0.7 units ahead reverses moveX.
        RaycastHit2D hit = Physics2D.Raycast(transform.position + Vector3.up * 0.2f + new Vector3(0.5f, 0, 0) * moveX, new Vector2(moveX, 0), 0.2f, groundLayer);

        if (hit.collider != null)
        {
            moveX *= -1;
        }

        animator.SetBool("isRun", true);

        
        // 方向调整：当moveX为正时，保持正常朝向；当moveX为负时，翻转角色
        if (moveX > 0)
        {
            spriteRenderer.flipX = false;  // 面朝右，正常显示
            // The head is mirrored through the sign of its y scale, positive facing right and
            // negative facing left, together with a matching head sprite.
            DaWeiHead.transform.localScale = new Vector3(DaWeiHead.transform.localScale.x, Mathf.Abs(DaWeiHead.transform.localScale.y), DaWeiHead.transform.localScale.z);
            DaWeiHead.transform.localPosition = new Vector3(0f, 0.434f, DaWeiHead.transform.localPosition.z);
            DaWeiHead.sprite = DaWeiHeadSprites[1];
            itemForce = new Vector2(Mathf.Abs(itemForce.x), itemForce.y);
        }
        else if (moveX < 0)
        {
            spriteRenderer.flipX = true;   // 面朝左，翻转显示
            DaWeiHead.transform.localScale =
                new Vector3(DaWeiHead.transform.localScale.x, -Mathf.Abs(DaWeiHead.transform.localScale.y), DaWeiHead.transform.localScale.z);
            DaWeiHead.transform.localPosition = new Vector3(0f, 0.434f, DaWeiHead.transform.localPosition.z);
            DaWeiHead.sprite = DaWeiHeadSprites[2];
            itemForce = new Vector2(-Mathf.Abs(itemForce.x), itemForce.y);
        }
        else
        {
            DaWeiHead.transform.localPosition = new Vector3(0.079f, 0.319f, DaWeiHead.transform.localPosition.z);
        }

        // 实现移动
        transform.position += new Vector3(moveX, 0, 0) * 2 * Time.deltaTime;
    }

    public void GetIce()
    {
        Ice.SetActive(true);
        animator.SetBool("isRun", false);
        DaWeiHead.sprite = DaWeiHeadSprites[0];
        isMoving = false;
        // Each snow hit restarts the 3-second timer.
        StopAllCoroutines();
        StartCoroutine(StopIce());
        // Damage applies on every Snow contact, including while already frozen.
        BloodValue -= 10f;
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if(other.gameObject.tag == "Snow")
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
