using UnityEngine;

public class DestoryAfter5f : MonoBehaviour
{

    float time = 2.0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down scaled time, so the object is removed 2 seconds after it appears.
        time -= Time.deltaTime;

        if(time <= 0)
        {
            Destroy(gameObject);
        }
    }
}
