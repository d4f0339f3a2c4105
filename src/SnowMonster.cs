using System.Collections.Generic;
using UnityEngine;

public class SnowMonster : MonoBehaviour
{
    public bool isStart;
    /// <summary>
    /// 0 skiing, 1 hit by a rock, 2 on a lawn mower, 3 carried by an eagle.
    /// </summary>
    public int MonsterState;
    public float speed = 10f;
    public GameObject Chain;
    public Transform FirstBedPosition;
    public HingeJoint2D FirstHingeJoint2D;
    public BedCar lastBedCar;
    public List<BedCar> BedCars = new List<BedCar>();
    public GameObject lawnMower;
    public Transform CaptureTransform;
    private Rigidbody2D rigidbody2D;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // A rock ends the run; Fail hides the player, so this is called once.
        if (MonsterState == 1)
        {
            GameController_SkiSafari.Instance.Fail();
        }
        CaptureCharacters();
    }

    void FixedUpdate()
    {
        if (isStart)
        {
            rigidbody2D.velocity = new Vector2(speed, rigidbody2D.velocity.y);
        }
    }

    private void CaptureCharacters()
    {
        foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 2f))
        {
            GameObject character = col.gameObject;
            if (!IsCharacter(character) || BedCars.Exists(bedCar => bedCar.StandingPlayer == character))
            {
                continue;
            }
            BedCar freeBedCar = BedCars.Find(bedCar => bedCar.StandingPlayer == null);
            if (freeBedCar != null)
            {
                freeBedCar.StandingPlayer = character;
            }
        }
    }

    private bool IsCharacter(GameObject other)
    {
        return other.GetComponent<Lisa>() || other.GetComponent<Diluc>() || other.GetComponent<Jean>() ||
               other.GetComponent<Player_Klee>() || other.GetComponent<Player_Kaeya>() || other.GetComponent<Xier>() ||
               other.GetComponent<Qingque>() || other.GetComponent<Kafuka>();
    }
}
