/*
 * Button handlers for the screen shown after a game file loads: start the quiz scene 3_Game,
 * return to the menu scene, or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuScreenController : MonoBehaviour
{
    public void StartGame()
    {
        SceneManager.LoadScene("3_Game");
    }

    public void BacktoMenu()
    {
        SceneManager.LoadScene("1_inicioMenu");
    }

    public void quitGame()
    {
        Application.Quit();
    }

}
