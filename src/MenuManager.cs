/*
 * Menu button handlers that load the scene named GameSceneName, replacing open scenes, or quit the
 * application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    public string GameSceneName;
    
    public void PlayGame()
    {
        SceneManager.LoadScene(GameSceneName, LoadSceneMode.Single);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
