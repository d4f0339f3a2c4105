/*
 * Shows the average frame rate on a TextMesh, refreshed every half second. The first instance
 * claims the static field, and later instances destroy their own object.
 */
using UnityEngine;

public class TextMeshFPS : MonoBehaviour {
    TextMesh _textMesh;
    float updateInterval = 0.5f;
    private float accum = 0;
    private float frames = 0;
    private float timeleft = 0;

    public static TextMeshFPS instance;

    void OnApplicationQuit () {
        instance = null;
    }

    void Start () {
        if (instance) {
            Destroy (gameObject);
        }
        else {
            instance = this;
        }

        timeleft = updateInterval;

        _textMesh = transform.GetComponent<TextMesh> ();
    }

    void Update () {
        timeleft -= Time.deltaTime;
        // Sums per-frame rates scaled by timeScale, so the shown value is their mean, e.g. three
        // frames at 0.02 s give 150 / 3 = 50.00.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
        if (timeleft <= 0.0) {
            _textMesh.text = (accum / frames).ToString ("f2");
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
