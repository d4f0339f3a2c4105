using UnityEngine;

public class SwitchOn : MonoBehaviour
{
    public Switch m_switch;
    public bool SwitchState;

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
        if (other.tag == "Switch")
        {
            m_switch.isSwitchOn = SwitchState;
        }
    }
}
