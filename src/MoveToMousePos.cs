/*
 * Steers this object toward the point where the mouse ray hits while the left button is held. It
 * turns gradually toward that point and moves along its local up axis. Speed eases up or down
 * based on a stop/restart distance band, and the sprite child is held at a fixed orientation.
 */
using UnityEngine;

public class MoveToMousePos : MonoBehaviour {
    Vector3 newPosition;
    bool canMove = true;
    public Transform spriteTransform;
    float speed;
    // Start is called before the first frame update
    void Start () {
        newPosition = transform.position;
    }

    // Update is called once per frame
    void Update () {
        if (Input.GetMouseButton (0)) {
            RaycastHit hit;
            if (Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit)) {
                newPosition = hit.point;
            }
        }

        // Calculate the direction from the sprite to the target object
        float angle = 0f;
        Vector3 localTarget = transform.InverseTransformPoint (newPosition);
        // Atan2(x, y) on the local target gives the signed angle from the local up axis; rotating
        // by its negative, scaled by frame time, turns up toward the target.
        angle = Mathf.Atan2 (localTarget.x, localTarget.y) * Mathf.Rad2Deg;
        transform.Rotate (0, 0, -angle * Time.deltaTime * 50f);
        Quaternion rotation = Quaternion.LookRotation (Vector3.forward);
        spriteTransform.rotation = rotation;

        // Hysteresis: movement stops within 1 unit of the target and restarts only beyond 3 units,
        // so it doesn't toggle every frame; Vector2.Distance ignores z.
        if (canMove && Vector2.Distance (transform.position, newPosition) < 1f) {
            canMove = false;
        }
        else if (!canMove && Vector2.Distance (transform.position, newPosition) > 3) {
            canMove = true;
        }
        // speed stays in 0..1, so full speed is 1 * 50 * 0.1 = 5 units per second along local up.
        transform.position += transform.up * speed * Time.deltaTime * 50f * .1f;
        if (canMove) {
            // Accelerates 2.5 per second and brakes 5 per second, so going from rest to full speed
            // takes 0.4 s.
            speed = Mathf.Clamp01 (speed += .05f * Time.deltaTime * 50f);
        }
        else {
            speed = Mathf.Clamp01 (speed -= .1f * Time.deltaTime * 50f);
        }
    }
}
