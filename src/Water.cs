/*
 * Kills a character that enters without swim permission, calling Player_Klee for Player1 and
 * Player_Kaeya for Player2, and freezes the surface for GameController.Instance.IceTime seconds
 * when snow enters.
 */
using System.Collections;
using UnityEngine;

public class Water : MonoBehaviour
{
    public GameObject Ice;

    public bool canPlayer1Swim;
    public bool canPlayer2Swim;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player1" && !canPlayer1Swim)
        {
            other.GetComponent<Player_Klee>().Death();
        }
        else if (other.tag == "Player2" && !canPlayer2Swim)
        {
            other.GetComponent<Player_Kaeya>().Death();
        }
        else if (other.tag == "Snow")
        {
            Ice.SetActive(true);
            // Each new snow hit restarts the thaw timer, so an earlier timer cannot end the freeze
            // early.
            StopAllCoroutines();
            StartCoroutine(StopIce());
        }
    }

    private IEnumerator StopIce()
    {
        yield return new WaitForSeconds(GameController.Instance.IceTime);
        Ice.SetActive(false);
    }
}
