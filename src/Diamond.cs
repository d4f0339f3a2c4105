/*
 * Collectible that only the matching player removes on touch, and that shows an ice overlay for
 * GameController.Instance.IceTime seconds when snow enters it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Diamond : MonoBehaviour
{
    /// <summary>
    /// 1 is taken only by Player1, 2 only by Player2, and 0 by neither.
    /// </summary>
    [Range(0, 2)]
    public int DiamondState;

    public GameObject Ice;
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player1")
        {
            if (DiamondState == 1)
            {
                Destroy(gameObject);
            }
        }
        if (other.tag == "Player2")
        {
            if (DiamondState == 2)
            {
                Destroy(gameObject);
            }

        }
        if (other.tag == "Snow")
        {
            Ice.SetActive(true);
            // Cancelling the running thaw first means a second snow hit restarts the full wait.
            StopAllCoroutines();
            StartCoroutine(StopIce());
        }

    }

    IEnumerator StopIce()
    {
        yield return new WaitForSeconds(GameController.Instance.IceTime);
        Ice.SetActive(false);
    }
}
