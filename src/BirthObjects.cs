/*
 * Spawns prefabs from Update. Ordinary and giant zombies appear on repeating timers, each at a
 * random point with a random prefab. A bed, a lawn mower and one character per birth point are
 * spawned just once each. OnEnable clears the once-only flags, so disabling and re-enabling the
 * component spawns that set again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BirthObjects : MonoBehaviour
{
    [Header("Birth Zombies")] public bool birthZombies = true;
    public List<GameObject> ZombiePrefabs;
    public List<Transform> ZombieBirthPoints;
    public float birthZombieInterval = 0.5f;
    private float birthZombieTimer;

    [Header("Birth Giant Zombies")] public bool birthGiantZombies = false;
    public List<GameObject> GiantZombiePrefab;
    public List<Transform> GiantZombieBirthPoints;
    public float birthGiantZombieInterval = 1f;
    private float birthGiantZombieTimer;

    [Header("Birth Beds")] public bool birthBeds = true;
    public GameObject BedPrefab;
    public Transform BedBirthPoint;
    private bool isBedBirthed = false;

    [Header("Birth LawnMowers")] public bool birthLawnMowers;
    public GameObject LawnMowerPrefab;
    public Transform LawnMowerBirthPoint;
    private bool isLawnMowerBirthed = false;
    
    [Header("Birth Characters")] public bool birthCharacters;
    public List<GameObject> CharacterPrefabs;
    /// <summary>
    /// Defaults to two slots; one character is spawned per slot, so the array length sets the
    /// character count.
    /// </summary>
    public Transform[] CharacterBirthPoints = new Transform[2];
    private bool isCharactersBirthed = false;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (birthZombies)
        {
            BirthZombies();
        }

        if (birthGiantZombies)
        {
            BirthGiantZombies();
        }

        // isBedBirthed limits the bed to one instance per enable, even while birthBeds stays true.
        if (birthBeds && !isBedBirthed)
        {
            Instantiate(BedPrefab, BedBirthPoint.position, Quaternion.identity);
            isBedBirthed = true;
        }

        if (birthLawnMowers && !isLawnMowerBirthed)
        {
            Instantiate(LawnMowerPrefab, LawnMowerBirthPoint.position, Quaternion.identity);
            isLawnMowerBirthed = true;
        }

        if (birthCharacters && !isCharactersBirthed)
        {
            for (int i = 0; i < CharacterBirthPoints.Length; i++)
            {
                // Each slot rolls its prefab on its own, so two slots may get the same character;
                // the int form of Random.Range excludes the upper bound, which keeps indices
                // between 0 and Count-1.
                int prefabIndex = UnityEngine.Random.Range(0, CharacterPrefabs.Count);
                Instantiate(CharacterPrefabs[prefabIndex], CharacterBirthPoints[i].position, Quaternion.identity);
            }
            
            isCharactersBirthed = true;
        }
    }

    /// <summary>
    /// Adds the frame time and spawns at most one zombie per frame once the interval is reached;
    /// both lists need at least one entry.
    /// </summary>
    private void BirthZombies()
    {
        birthZombieTimer += Time.deltaTime;
        if (birthZombieTimer >= birthZombieInterval)
        {
            // The timer is reset to 0 rather than reduced by the interval, so any overshoot is
            // dropped. With an interval of 0.5 and 0.3 s frames the timer reads 0.3, then 0.6 and
            // spawns, so zombies come every 0.6 s.
            birthZombieTimer = 0;
            int pointIndex = UnityEngine.Random.Range(0, ZombieBirthPoints.Count);
            int prefabIndex = UnityEngine.Random.Range(0, ZombiePrefabs.Count);
            Instantiate(ZombiePrefabs[prefabIndex], ZombieBirthPoints[pointIndex].position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Follows the same timing rule as BirthZombies, with its own timer and interval.
    /// </summary>
    private void BirthGiantZombies()
    {
        birthGiantZombieTimer += Time.deltaTime;
        if (birthGiantZombieTimer >= birthGiantZombieInterval)
        {
            birthGiantZombieTimer = 0;
            int pointIndex = UnityEngine.Random.Range(0, GiantZombieBirthPoints.Count);
            int prefabIndex = UnityEngine.Random.Range(0, GiantZombiePrefab.Count);
            Instantiate(GiantZombiePrefab[prefabIndex], GiantZombieBirthPoints[pointIndex].position,
                Quaternion.identity);
        }
    }
    
    /// <summary>
    /// Runs before the first Update and again on each re-enable, re-arming the one-time spawns.
    /// </summary>
    void OnEnable()
    {
        // 在这里重置变量或执行其他操作
        isBedBirthed = false;
        isLawnMowerBirthed = false;
        isCharactersBirthed = false;
    }
}
