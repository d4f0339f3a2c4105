/*
 * Spawns DaWeiPrefab at this object's position on a repeating timer, spawning three times as often
 * during the first ten seconds after Start.
 */
using System.Collections;
using UnityEngine;

public class BirthDawei : MonoBehaviour
{
    public GameObject DaWeiPrefab;
    public float BirthTime = 5f;
    private float BirthTimer;

    public void BirthDaWei()
    {
        Instantiate(DaWeiPrefab, transform.position, Quaternion.identity);
    }

    void Start()
    {
        // Dividing here and multiplying by 3 in the coroutine restores the configured value; e.g.
        // 5 becomes about 1.67 for ten seconds, then 5 again.
        BirthTime /= 3f;
        StartCoroutine(TurnOffDoubleBirth(10f));
    }

    IEnumerator TurnOffDoubleBirth(float time)
    {
        yield return new WaitForSeconds(time);
        BirthTime *= 3f;
    }

    // Update is called once per frame
    void Update()
    {
        BirthTimer += Time.deltaTime;

        if(BirthTimer >= BirthTime)
        {
            BirthDaWei();
            BirthTimer = 0f;
        }
    }
}
