using UnityEngine;

public class Rock : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            Debug.Log("Right!!!");
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Player")
        {
            GameController_SkiSafari.Instance.GetRockExplosion(transform.position);
            //接管
            other.GetComponent<SnowMonster>().MonsterState = 1;
            Destroy(this.gameObject);
        }
    }
}
