/*
 * Scene-wide singleton that other scripts reach through Instance. It spawns a death effect where a
 * character dies and, when isVictory is set, plays the victory sound and video and fades in the
 * victory canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class GameController : MonoBehaviour
{
    private static GameController instance;
    public static GameController Instance
    {
        get
        {
            // Finds one in the scene on first use, or creates a new GameObject holding one, so
            // Instance is not null after this getter.
            if (instance == null)
            {
                instance = FindObjectOfType<GameController>();
                if (instance == null)
                {
                    GameObject controller = new GameObject("GameController");
                    instance = controller.AddComponent<GameController>();
                }
            }
            return instance;
        }
    }

    private GameController()
    {
    }

    public GameObject DeathPrefab;
    public bool isVictory;
    public float IceTime = 3;
    public CanvasGroup victoryCanvasGroup;
    public VideoPlayer videoPlayer;
    public AudioSource victoryAudio;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Keeps only the first instance; later copies destroy their whole GameObject.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (isVictory)
        {
            victoryAudio.Play();
            StartCoroutine(ShowVictory(1));
            // Clearing the flag makes each setting of isVictory start the sound and fade once.
            isVictory = false;
        }
    }

    IEnumerator ShowVictory(float time)
    {
        videoPlayer.Play();
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            elapsedTime += Time.deltaTime;
            // Alpha tracks elapsed time over the duration, e.g. 0.5 after half a second with time
            // 1, and stops at 1.
            victoryCanvasGroup.alpha = Mathf.Clamp01(elapsedTime / time);
            yield return null;
        }
    }
    public void GetCharacterDeath(Vector3 position)
    {
        GameObject deathEffect = Instantiate(DeathPrefab, position, Quaternion.identity);
        // Only the first Animator found among the effect's children gets isDead.
        deathEffect.GetComponentInChildren<Animator>().SetBool("isDead",true);
        
    }
}
