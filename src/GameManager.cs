/*
 * Drives the title scene: a button loads the "game" scene, and Escape opens a quit-confirmation
 * panel, with isPop keeping it from reopening, whose buttons either close it or quit the app.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {
    public GameObject endPanel;
    private bool isPop;
    void Start()
    {
        isPop = false;
    }
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape) && isPop == false)
        {
            OnEndPanel();
        }
    }
    public void BattleScene()
    {
        SceneManager.LoadScene("game");
    }
    public void AppOff()
    {
        Application.Quit();
    }

    public void EndAppOffPanel()
    {
        isPop = false;
        endPanel.SetActive(false);
    }

    void OnEndPanel()
    {
        isPop = true;
        endPanel.SetActive(true);
    }
}
