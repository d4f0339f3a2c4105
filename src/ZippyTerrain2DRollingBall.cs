using UnityEngine;

public class ZippyTerrain2DRollingBall : MonoBehaviour
{
    Rigidbody2D cacheRB;
    float input;

    // Start is called before the first frame update
    void Start()
    {
        cacheRB = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        // The axis value is read every frame and applied in the physics step.
        input = Input.GetAxis("Horizontal");
    }

    private void FixedUpdate()
    {
        // Right input (+1) gives -50 torque, which turns the ball clockwise so it rolls right.
        cacheRB.AddTorque(-input * 50f);
    }
}
