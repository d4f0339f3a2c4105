/*
 * Acts as the scene's single game controller, keeping the scene paused with menu music until
 * isGameStarted is set. Starting the run frees the player's rigidbody, starts the SnowMonster,
 * resumes time and shakes the warning image for 2 seconds. It then swaps to game music. Fail
 * pauses time and hides the player, and RestartGame reloads the active scene. Time.timeScale is
 * the shared state: Awake and Fail set it to 0, the start sets it to 1, and Update applies the
 * inspector timeScale only while time is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI; 

public class GameController_SkiSafari : MonoBehaviour
{
    
    [Range(0f, 2f)]
    public float timeScale = 1f;

    public bool isGameStarted;
    public SnowMonster snowMonster;
    public Rigidbody2D rigidbody2D;

    public ParticleSystem RockExplosion;
    public Camera camera;
    public Image warningImage;
    public bool shakeWarning = true;

    public AudioSource MenuAudioSource;
    public AudioSource GameAudioSource;
    public AudioSource GameOverAudioSource;
    public GameObject Player;

    private static GameController_SkiSafari _instance;
    /// <summary>
    /// Returns the stored controller or finds one in the scene; if none exists, it creates a new
    /// GameObject carrying this component.
    /// </summary>
    public static GameController_SkiSafari Instance
    {

        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameController_SkiSafari>();

                if (_instance == null)
                {
                    GameObject obj = new GameObject("GameController_SkiSafari");
                    _instance = obj.AddComponent<GameController_SkiSafari>();
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            // Any later controller destroys its own GameObject, so the first one stays the
            // instance.
            Destroy(gameObject);
        }
        // The scene begins paused until Update sees isGameStarted.
        Time.timeScale = 0;
        MenuAudioSource.Play();
    }
    private void OnDestroy()
    {
        // Sets time back to normal speed whenever this controller is destroyed.
        Time.timeScale = 1;
    }
    public void Fail()
    {
        // 控制游戏状态停止
        Time.timeScale = 0;
        Player.SetActive(false);
        GameAudioSource.Stop();
        GameOverAudioSource.Play();
    }
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name); // 重新加载场景
        // Destroys this controller after requesting the reload, which also runs OnDestroy and
        // resets timeScale to 1.
        Destroy(this.gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // A pause from Awake or Fail holds until the run starts or the scene is left.
        if (Time.timeScale != 0)
            Time.timeScale=timeScale;
        //如果决定游戏开始
        if(isGameStarted)
        {

            // The second assignment replaces the first, so position becomes free and only rotation
            // stays frozen.
            rigidbody2D.constraints = RigidbodyConstraints2D.None;
            rigidbody2D.constraints = RigidbodyConstraints2D.FreezeRotation;

            snowMonster.isStart = true;
            // Setting 1 here lets the check at the top of Update pass from the next frame on,
            // after which the inspector timeScale takes over.
            Time.timeScale = 1;
            StartCoroutine(ShakeWarningImage(2f));
            // Cleared at once so this start sequence runs a single time per request.
            isGameStarted = false;
            MenuAudioSource.Stop();
            GameAudioSource.Play();
        }
        if(!shakeWarning)
        {
            // After shaking ends, the scale closes 10% of its gap to 1 each frame and the image
            // sits at its base position without offset.
            warningImage.rectTransform.localScale = Vector3.Lerp(warningImage.rectTransform.localScale,new Vector3(1,1,1),0.1f);
            warningImage.rectTransform.anchoredPosition = new Vector2(300f,-271.2f) ;
        }
    }
    IEnumerator ShakeWarningImage(float time)
    {
        float timer = 0;
        while(timer < time)
        {
            timer += Time.deltaTime;
            // Each frame the scale closes 10% of the remaining gap toward 1.2, so it approaches
            // but never exactly reaches 1.2.
            warningImage.rectTransform.localScale = Vector3.Lerp(warningImage.rectTransform.localScale,new Vector3(1.2f,1.2f,1.2f),0.1f);

            // 生成随机偏移量
            Vector2 offset = new Vector2(Random.Range(-20, 20), Random.Range(-20, 20));

            // 修改对象的位置
            warningImage.rectTransform.anchoredPosition = new Vector2(300f,-271.2f)  + offset;

            // Yielding null waits one frame. The loop runs for `time` seconds of scaled time and
            // adds a whole-pixel offset from -20 to 19 on each axis to the base position.
            yield return null;
        }
        shakeWarning = false;
        
        
        
    }
    public void GetRockExplosion(Vector3 position)
    {
        Instantiate(RockExplosion, position, Quaternion.identity);
    }
    public GameObject eaglePrefab;
    public Transform eagleSpawnPoint;
    
    public AudioManager audioManager;
    public void GenerateEagle()
    {
        Instantiate(eaglePrefab,eagleSpawnPoint.position,Quaternion.identity);
    }
}
