using System.Collections;
using UnityEngine;

public class SnowPlatform : MonoBehaviour
{
    public GameObject Ice;
    public Switch m_switch;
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
        if (other.tag == "Snow")
        {
            Ice.SetActive(true);
            m_switch.movingSpeed = 0;
            StopAllCoroutines();
            StartCoroutine(Disappear(5));
        }
    }

    private IEnumerator Disappear(float time)
    {
        yield return new WaitForSeconds(time);
        Ice.SetActive(false);
        m_switch.movingSpeed = 1;
    }
}
