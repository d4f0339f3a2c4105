/*
 * Flies an eagle forward and grabs the first object tagged Player that comes within 2 units of it.
 * Each physics step moves the eagle along its local right axis and snaps it to a fixed height
 * above ground. When it grabs, Update freezes the monster's physics, disables its colliders and
 * SnowMonster script, and hides its chain. It then pulls the monster toward GrabTransform and pins
 * it there each frame while isCaptured holds. The ResetSpeed coroutine releases the monster after
 * 5 seconds and re-arms capture 2 seconds later. canCapture and isCaptured are the shared flags
 * that order these phases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Eagle : MonoBehaviour
{   public LayerMask groundLayer;
    public float speed = 5f;
    /// <summary>
    /// Height above the ground hit that AdjustHeight sets the eagle to on every physics step.
    /// </summary>
    public float desiredDistance = 2f;
    public Transform GrabTransform;
    public TrailRenderer trailRenderer;
    public ParticleSystem SpeedUpTrail;
    Transform player;
    bool isCaptured;
    float CaptureTimer;
    bool canCapture = true;
    /// <summary>
    /// Seconds over which a grabbed monster is pulled toward GrabTransform before being pinned
    /// exactly on it.
    /// </summary>
    public float CaptureTime = 1f;
    /// <summary>
    /// The chain's position relative to the monster, saved at grab time so ResetSpeed can put the
    /// chain back in the same relative place.
    /// </summary>
    Vector3 ChainOffset;
    // Start is called before the first frame update
    void Start()
    {
        SpeedUpTrail.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        // The ray is 100 units long, so the eagle keeps tilting to the slope even when high above
        // it, turning at most 100 degrees per second.
        AdjustRotationToGround(100,100,0);
        //更新被抓到的怪物的位置
        if (isCaptured)
        {
            Debug.Log("333");
            CaptureTimer+=Time.deltaTime;
            if(CaptureTimer < CaptureTime)
            {
                // The lerp factor grows with time, so the pull speeds up. With CaptureTime 1,
                // after 0.5 s the monster covers half of the remaining gap that frame, and at 1 s
                // it would land exactly.
                player.position=Vector3.Lerp(player.position,GrabTransform.transform.position,CaptureTimer / CaptureTime);
            }
            else
            {
                Debug.Log("444");
                player.position = GrabTransform.transform.position;
            }
            // The Rigidbody2D position is set to the same point so the physics body matches the
            // transform.
            player.gameObject.GetComponent<Rigidbody2D>().position = GrabTransform.transform.position;
        }
        //如果鹰能抓到怪物
        if (canCapture)
        {
            // The grab radius is a fixed 2 units and does not depend on desiredDistance.
            Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 2f);

            foreach (Collider2D col in cols)
            {
                if (col.CompareTag("Player"))
                {
                    // Assumes every Player-tagged collider carries a SnowMonster, as well as the
                    // Rigidbody2D, both colliders and the Animator used below.
                    SnowMonster snowMonster = col.gameObject.GetComponent<SnowMonster>();
                    //停止施加重力影响
                    snowMonster.MonsterState = 3;
                    // Zero velocity and zero gravity leave this script as the only thing moving
                    // the monster while it is held.
                    snowMonster.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
                    snowMonster.gameObject.GetComponent<Rigidbody2D>().gravityScale = 0;
                    snowMonster.gameObject.GetComponent<CircleCollider2D>().enabled = false;
                    snowMonster.gameObject.GetComponent<BoxCollider2D>().enabled = false;
                    snowMonster.gameObject.GetComponent<Animator>().SetBool("isDown",true);
                    // The offset is read before the chain is deactivated on the next step.
                    ChainOffset = snowMonster.Chain.gameObject.transform.position - snowMonster.gameObject.transform.position;
                    snowMonster.gameObject.GetComponent<SnowMonster>().Chain.SetActive(false);
                    snowMonster.enabled = false;
                    isCaptured = true;
                    // Clearing canCapture stops further scans until ResetSpeed sets it again, 7
                    // seconds after this grab.
                    canCapture = false;
                    player = col.gameObject.transform;
                    SpeedUpTrail.Play();
                    Gradient gradient = new Gradient();

                    // 设置渐变色范围
                    gradient.SetKeys(
                        new GradientColorKey[] { new GradientColorKey(Color.yellow, 0.0f), new GradientColorKey(Color.white, 1.0f) },
                        new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.5f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
                    );

                    // 将渐变色应用于 TrailRenderer
                    trailRenderer.colorGradient = gradient;
                    Debug.Log("111");
                    // Starts the timed release for this monster. The GameObject is passed so the
                    // coroutine can restore its components.
                    StartCoroutine(ResetSpeed(col.gameObject));
                    // Leaving Update here ends the collider scan after the first grab.
                    return;

                }
            }
        }
    }
    void FixedUpdate()
    {
        // Moving along transform.right rather than world x makes the flight follow the tilt that
        // AdjustRotationToGround applies to match the slope.
        transform.position += transform.right * speed * Time.fixedDeltaTime;

        // 调整高度到预期距离
        AdjustHeight(desiredDistance);

    }

    void AdjustHeight(float desiredDistance)
    {
        // Only ground on groundLayer within 100 units below counts; with no hit, the height is
        // left unchanged for this step.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 100f, groundLayer);

        if (hit.collider != null)
        {
            float distanceToGround = hit.distance;
            // Applying the full difference snaps the eagle in one step. With desiredDistance 2 and
            // ground 3.5 below, the difference is -1.5, so it drops 1.5 units.
            float heightDifference = desiredDistance - distanceToGround;

            transform.position += Vector3.up * heightDifference;
        }
    }
    bool AdjustRotationToGround(float rotateSpeed,float detectRadius = 1, float plusAngle = 0)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, detectRadius, groundLayer);

        if (hit.collider != null)
        {
            Vector2 normal = hit.normal;
            // For flat ground the normal is (0,1), so the angle is 0 - 90 = -90 and the target z
            // below is 90 - 90 + plusAngle = plusAngle. A normal of (0.5, 0.866) gives 30 - 90 =
            // -60, a target of -30, and the right axis points down the slope.
            float rotateAngle = Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90;
            Quaternion targetRotation = Quaternion.Euler(0, 0, -rotateAngle - 90 + plusAngle);
            // RotateTowards caps each frame's turn at rotateSpeed times deltaTime degrees, so the
            // tilt eases in instead of snapping.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotateSpeed * Time.deltaTime);
            return true;
        }
        return false;
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        
        if (other.tag == "Player")
        {
            if(canCapture)
            {
            }
        }
    }
    /// <summary>
    /// Waits 5 seconds, then undoes every change made at grab time and restores the monster to
    /// state 0 with gravity scale 5. After a further 2 seconds it allows the next grab.
    /// </summary>
    IEnumerator ResetSpeed(GameObject other)
    {
        yield return new WaitForSeconds(5f);
        //正常施加重力
        other.gameObject.GetComponent<SnowMonster>().MonsterState = 0;
        other.gameObject.GetComponent<Rigidbody2D>().gravityScale = 5;
        other.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0,0);
        other.gameObject.GetComponent<CircleCollider2D>().enabled = true;
        other.gameObject.GetComponent<BoxCollider2D>().enabled = true;
        other.gameObject.GetComponent<Animator>().SetBool("isDown",false);
        other.gameObject.GetComponent<SnowMonster>().enabled = true;
        // The chain goes back to the monster's current position plus the saved offset, so it
        // follows wherever the eagle dropped the monster.
        other.gameObject.GetComponent<SnowMonster>().Chain.gameObject.transform.position = other.gameObject.transform.position+ChainOffset;
        other.gameObject.GetComponent<SnowMonster>().Chain.SetActive(true);
        // The monster's BedCars list and lastBedCar reference are both reset on release.
        other.gameObject.GetComponent<SnowMonster>().BedCars.Clear();
        other.gameObject.GetComponent<SnowMonster>().lastBedCar = null;
        // Clearing isCaptured and the timer stops the pinning in Update and makes the next grab
        // start its pull from zero.
        isCaptured = false;
        CaptureTimer = 0;
        SpeedUpTrail.Stop();
        Gradient gradient = new Gradient();

        // 设置渐变色范围
        gradient.SetKeys(
            new GradientColorKey[] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.5f, 0.5f), new GradientAlphaKey(0.0f, 1.0f) }
        );

        // 将渐变色应用于 TrailRenderer
        trailRenderer.colorGradient = gradient;
        Debug.Log("222");
        // The 2-second gap before canCapture is set again keeps the eagle from regrabbing a
        // monster that is still within range right after release.
        yield return new WaitForSeconds(2f);
        canCapture = true;
        Debug.Log("555");
    }
}
