/*
 * Attaches this car to the tail of a chain behind a SnowMonster and drives the capture and release
 * of a character standing on it. Each frame, until the car is linked, DetectPlayer looks for a
 * Player-tagged collider within detectionRadius. On the first hit the car snaps behind the
 * monster's last car, links its ForwardJoint to that body and records itself as the new tail. Once
 * StandingPlayer is set, an enabled joint marks the character captured and plays its first voice
 * clip, and a disabled joint frees it and plays its second clip. In both cases the character is
 * pinned to StandPosition every frame.
 */
using UnityEngine;

public class BedCar : MonoBehaviour
{
    /// <summary>
    /// DetectPlayer enables this once the car is linked; while it is enabled, a standing character
    /// is held captured, and disabling it runs the release branch in Update. Nothing in this class
    /// disables it again.
    /// </summary>
    public HingeJoint2D ForwardJoint;
    public Transform NextBedPosition;
    public Transform StandPosition;
    public GameObject StandingPlayer;
    public float detectionRadius = 2f;
    /// <summary>
    /// Set true after the car joins a chain, which stops further overlap scans; it is never cleared
    /// here, so a car joins at most one chain.
    /// </summary>
    public bool isPlayerDetected = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Scanning stops once the car is linked, so a car is placed only once.
        if(!isPlayerDetected)
            DetectPlayer();
        if (StandingPlayer != null)
        {
            // The character types are tried in a fixed order, and only the first matching one that
            // is not yet captured is changed; the IsCaptured check makes the capture run once
            // rather than every frame.
            if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Lisa lisa) && !lisa.IsCaptured)
            {
                lisa.isMoving = false;
                lisa.spriteRenderer.flipX = false;
                lisa.LisaHead.sprite = lisa.LisaHeadSprites[0];
                lisa.IsCaptured = true;
                // Clip index 0 plays on capture and index 1 on release, once each, because
                // IsCaptured gates both branches.
                GameController_SkiSafari.Instance.audioManager.PlayLisaAudio(0);
            }
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Diluc diluc) && !diluc.IsCaptured)
            {
                diluc.isMoving = false;
                diluc.spriteRenderer.flipX = false;
                diluc.DilucHead.sprite = diluc.DilucHeadSprites[0];
                diluc.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayDilucAudio(0);
            }
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Jean jean) && !jean.IsCaptured)
            {
                jean.isMoving = false;
                jean.spriteRenderer.flipX = false;
                jean.JeanHead.sprite = jean.JeanHeadSprites[0];
                jean.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayJeanAudio(0);
            }   
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Player_Klee klee) && !klee.IsCaptured)
            {
                klee.isMoving = false;
                klee.spriteRenderer.flipX = false;
                // Index 0 is the same head that Player_Klee shows by itself whenever isMoving is
                // false.
                klee.KleeHead.sprite = klee.KleeHeadSprites[0];
                klee.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayKleeAudio(0);
            }
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Player_Kaeya kaeya) && !kaeya.IsCaptured)
            {
                kaeya.isMoving = false;
                kaeya.spriteRenderer.flipX = false;
                kaeya.KleeHead.sprite = kaeya.KleeHeadSprites[0];
                kaeya.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayKeayaAudio(0);
            }
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Xier xier) && !xier.IsCaptured)
            {
                xier.isMoving = false;
                xier.spriteRenderer.flipX = false;
                xier.XierHead.sprite = xier.XierHeadSprites[0];
                xier.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayXierAudio(0);
            }
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Qingque qingque) && !qingque.IsCaptured)
            {
                qingque.isMoving = false;
                qingque.spriteRenderer.flipX = false;
                qingque.QingqueHead.sprite = qingque.QingqueHeadSprites[0];
                qingque.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayQingQueAudio(0);
            }
            else if (ForwardJoint.enabled && StandingPlayer.TryGetComponent(out Kafuka kafuka) && !kafuka.IsCaptured)
            {
                kafuka.isMoving = false;
                kafuka.spriteRenderer.flipX = false;
                kafuka.KafukaHead.sprite = kafuka.KafukaHeadSprites[0];
                kafuka.IsCaptured = true;
                GameController_SkiSafari.Instance.audioManager.PlayKafukaAudio(0);
            }

            // Release branch: it acts only on a character still flagged as captured, so the clip
            // plays once and the flag is cleared.
            if (!ForwardJoint.enabled)
            {
                Debug.Log("111");
                if (StandingPlayer.TryGetComponent(out Lisa lisa2) && lisa2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayLisaAudio(1);
                    lisa2.IsCaptured = false;
                }
                else if (StandingPlayer.TryGetComponent(out Diluc diluc2) && diluc2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayDilucAudio(1);
                    diluc2.IsCaptured = false;
                }
                else if (StandingPlayer.TryGetComponent(out Jean jean2) && jean2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayJeanAudio(1);
                    jean2.IsCaptured = false;
                }   
                else if (StandingPlayer.TryGetComponent(out Player_Klee klee2) && klee2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayKleeAudio(1);
                    klee2.IsCaptured = false;
                }
                else if (StandingPlayer.TryGetComponent(out Player_Kaeya kaeya2) && kaeya2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayKeayaAudio(1);
                    kaeya2.IsCaptured = false;
                }
                else if (StandingPlayer.TryGetComponent(out Xier xier2) && xier2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayXierAudio(1);
                    xier2.IsCaptured = false;
                }
                else if (StandingPlayer.TryGetComponent(out Qingque qingque2) && qingque2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayQingQueAudio(1);
                    qingque2.IsCaptured = false;
                }
                else if (StandingPlayer.TryGetComponent(out Kafuka kafuka2) && kafuka2.IsCaptured)
                {
                    GameController_SkiSafari.Instance.audioManager.PlayKafukaAudio(1);
                    kafuka2.IsCaptured = false;
                }
            }
            
            // Runs every frame while StandingPlayer is set, even after release, so the character
            // keeps following the car until StandingPlayer is cleared.
            StandingPlayer.transform.position = StandPosition.position;
        }
    }
    
    /// <summary>
    /// Finds the first Player-tagged collider within detectionRadius and reads a SnowMonster
    /// component from its object.
    /// </summary>
    private void DetectPlayer()
    {
        // The circle is centred on this car; with radius 2 it catches any collider whose shape
        // reaches within 2 units.
        Collider2D[] detectedColliders = Physics2D.OverlapCircleAll(transform.position, detectionRadius);

        foreach (Collider2D collider in detectedColliders)
        {
            if (collider.CompareTag("Player"))
            {
                SnowMonster snowMonster = collider.gameObject.GetComponent<SnowMonster>();

                // A null lastBedCar means the monster has no cars yet, so this car hangs off the
                // monster's own first hinge point.
                if (snowMonster.lastBedCar == null)
                {
                    transform.position = snowMonster.FirstBedPosition.position;
                    transform.rotation = snowMonster.FirstBedPosition.rotation;
                    ForwardJoint.connectedBody = snowMonster.FirstHingeJoint2D.gameObject.GetComponent<Rigidbody2D>();
                    snowMonster.lastBedCar = this;
                    snowMonster.BedCars.Add(this);
                }
                else
                {
                    // Otherwise the car goes to the previous tail's NextBedPosition and hinges to
                    // that car's Rigidbody2D, so each car in the chain pulls the next.
                    BedCar backBedCar = snowMonster.lastBedCar;
                    transform.position = backBedCar.NextBedPosition.position;
                    transform.rotation = backBedCar.NextBedPosition.rotation;
                    ForwardJoint.connectedBody = backBedCar.GetComponent<Rigidbody2D>();
                    // Becoming the new tail lets the next car to arrive attach behind this one,
                    // and BedCars keeps the cars in the order they attached.
                    snowMonster.lastBedCar = this;
                    snowMonster.BedCars.Add(this);
                }
                ForwardJoint.enabled = true;
                isPlayerDetected = true;
                // Returning after the first match keeps a single scan from joining the car to two
                // monsters.
                return;
            }
        }
    }
}
