/*
 * Drops mahjongTiles one after another once isStart is set. Each launch activates the tile at
 * currentFallingIndex and sends it down at 25 units per second. A coroutine then waits 0.6 s,
 * advances the index and sets isStart again, chaining the drops until the last tile falls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mahjong : MonoBehaviour
{
    public bool isStart;
    public List<Transform> mahjongTiles;
    private int currentFallingIndex;

    void Start()
    {
    }

    void Update()
    {
        if (isStart && currentFallingIndex < mahjongTiles.Count)
        {
            StartFalling(currentFallingIndex);
            // Clearing isStart right after launching keeps a tile from launching again on later
            // frames; FallAfterSeconds re-arms it.
            isStart = false;
        }
    }

    void StartFalling(int index)
    {
        if (index < mahjongTiles.Count)
        {
            mahjongTiles[index].gameObject.SetActive(true);
            mahjongTiles[index].gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(0,-25); // 以向下的速度下落
            // No follow-up is scheduled after the last tile, so the index stops there and the
            // chain ends.
            if (index < mahjongTiles.Count-1)
            {
                StartCoroutine(FallAfterSeconds(index));
            }
        }
    }

    IEnumerator FallAfterSeconds(int index)
    {
        yield return new WaitForSeconds(0.6f); // 0.6秒后触发下一个麻将牌下落
        currentFallingIndex++;
        isStart = true;
    }
}
