/*
 * While isStart is set, spawns a random prefab from ZombiePrefabs every birthZombieInterval
 * seconds. Each spawn appears YOffset above the player at a random horizontal offset within
 * XRange. The spawned object's Flying_Zombie component then gets a random fall speed.
 */
using UnityEngine;

public class Flying_Zombies : MonoBehaviour
{   
    public GameObject[] ZombiePrefabs = new GameObject[2];

    public Transform player;

    public bool isStart;
    public float YOffset = 10f;

    public Vector2 XRange = new Vector2(-5,10); 

    public float birthZombieInterval = 0.5f;
    public float birthTimer;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(isStart)
        {
            BirthZombies();
        }
    }
    void BirthZombies()
    {
        // The timer starts at 0, so the first spawn happens on the first frame isStart is true.
        birthTimer -= Time.deltaTime;
        if(birthTimer <= 0)
        {
            birthTimer = birthZombieInterval;
            // The int overload excludes the upper bound, so every index from 0 to Length - 1 can
            // be picked.
            int num = Random.Range(0,ZombiePrefabs.Length);
            float x = Random.Range(XRange.x,XRange.y);
            Vector3 spawnPos = new Vector3(player.position.x + x,player.position.y+YOffset,0);
            GameObject zombie =  Instantiate(ZombiePrefabs[num],spawnPos,Quaternion.identity);
            // Both arguments are ints, so the speed is a whole number from 5 to 9.
            float speed = Random.Range(5,10);
            zombie.GetComponent<Flying_Zombie>().speed = speed;
        }
    }

}
