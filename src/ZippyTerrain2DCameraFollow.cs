/*
 * Runs a camera intro once StartFollow is called: while isStart is set, it eases toward the target
 * plus offset, zooms toward size 5.2 and fades the canvas out, each by FollowSpeed per frame. On
 * arrival it switches to isFollowing, marks the game as started and hides the canvas; after that
 * it snaps to the target every LateUpdate and eases the zoom toward 10.
 */
using UnityEngine;

public class ZippyTerrain2DCameraFollow : MonoBehaviour
{
    public Transform target;
    public float FollowSpeed = 0.1f;

    public bool isStart;
    public bool isFollowing;

    public GameController_SkiSafari gameController;

    public Camera camera;
    public Vector3 offset;
    public CanvasGroup canvasGroup;
    public AudioSource uiAudioSource;

    // Update is called once per frame
    void Update()
    {
    }

    private void LateUpdate()
    {
        if (isStart)
        {
            transform.position = Vector3.Lerp(transform.position, new Vector3(target.position.x + offset.x, target.position.y + offset.y, transform.position.z), FollowSpeed);
            camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, 5.2f, FollowSpeed);
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 0, FollowSpeed);
            // The difference is signed, so a camera left of the target by any amount also counts
            // as arrived.
            if (transform.position.x - (target.position.x + offset.x) < .1f)
            {
                isFollowing = true;
                isStart = false;
                gameController.isGameStarted = true;
                canvasGroup.gameObject.SetActive(false);
            }
        }

        if (isFollowing)
        {
            camera.orthographicSize = Mathf.Lerp(camera.orthographicSize, 10, .1f);
            transform.position = new Vector3(target.position.x + offset.x, target.position.y + offset.y, transform.position.z);
        }
    }

    public void StartFollow()
    {
        isStart = true;
        uiAudioSource.Play();
    }
}
