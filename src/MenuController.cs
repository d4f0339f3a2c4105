/*
 * Button handlers that load scenes by build index: 0 for the menu, and 1 and 2 for the levels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
    public void OpenLevel1()
    {
        SceneManager.LoadScene(1);
    }
    public void OpenLevel2()
    {
        SceneManager.LoadScene(2);
    }

    public void BackToMenu()
    {
        SceneManager.LoadScene(0);
    }

}
