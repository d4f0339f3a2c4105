using UnityEngine;

public class Mahjong_siwan : MonoBehaviour
{   
    public ParticleSystem Explosion;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    void OnCollisionEnter2D(Collision2D other) {
        if(other.gameObject.tag == "Zombie")
        {
            other.gameObject.GetComponent<ZombieMovement>().GetDeath();
        }
        if(other.gameObject.tag == "Ground")
        {
            ParticleSystem tmp = Instantiate(Explosion, transform.position+new Vector3(0,-5,-5), Quaternion.identity);
            tmp.transform.localScale = new Vector3(3,3,3);
            Destroy(this.gameObject,0.5f);
        }
    }
}
