/*
 * Drives the main menu. It stores the chosen difficulty under the diff key that GameManager reads,
 * loads the game scene, and pages through the how-to-play panels one at a time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

class MainMenu : MonoBehaviour
{
    public GameObject mm;
    public GameObject htp;
    public GameObject[] pages;
    public Transform container;
    /// <summary>
    /// Index of the visible how-to-play page; Prev and Next keep it within pages.
    /// </summary>
    private int i = 0;
    public void HTP()
    {
        mm.SetActive(false);
        htp.SetActive(true);
    }

    public void BackToMM()
    {
        mm.SetActive(true);
        htp.SetActive(false);
    }

    public void Hard()
    {
        PlayerPrefs.SetString("diff", "hard");
        SceneManager.LoadScene("main_scene");
    }

    public void Normal()
    {
        PlayerPrefs.SetString("diff", "normal");
        SceneManager.LoadScene("main_scene");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void Prev()
    {
        if(i > 0)
        {
            pages[i].SetActive(false);
            i--;
            pages[i].SetActive(true);
        }
    }

    public void Next()
    {
        if (i < pages.Length - 1)
        {
            pages[i].SetActive(false);
            i++;
            pages[i].SetActive(true);
        }
    }
}
