/*
 * Spins the object about its z axis at speed degrees per second, in physics steps.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
    public float speed = 100f;

    private void FixedUpdate () {
        transform.Rotate (Vector3.forward * speed * Time.deltaTime);
    }
}
