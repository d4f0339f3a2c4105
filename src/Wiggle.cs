using UnityEngine;

public class Wiggle : MonoBehaviour {
    public float distance = .5f;
    public float speed = .5f;

    Vector3 startPos;
    Vector3 toPos;
    void randomToPos () {
        toPos = startPos;
        toPos.x += Random.Range (-distance, distance);
        toPos.y += Random.Range (-distance, distance);
    }
    // Start is called before the first frame update
    void Start () {
        startPos = transform.position;
        InvokeRepeating ("randomToPos", .0f, 0.25f);

    }

    // Update is called once per frame
    void Update () {
        transform.position = Vector2.MoveTowards (transform.position, toPos, speed * Time.deltaTime);
    }
}
