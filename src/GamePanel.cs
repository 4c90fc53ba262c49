/*
 * In-game pause and resume buttons: each handler hides its own button, shows the other and
 * forwards to GameManager's PauseGame or ResumeGame, so only one button is visible at a time.
 * Start finds GameManager by object name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour {
    public Button pauseButton;
    public Button resumeButton;
    private GameManager gm; 
    // Use this for initialization
    void Start () {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        pauseButton.gameObject.SetActive(true);
        resumeButton.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    public void GamePause()
    {
        pauseButton.gameObject.SetActive(false);
        resumeButton.gameObject.SetActive(true);
        gm.PauseGame();
    }

    public void GameResume()
    {
        pauseButton.gameObject.SetActive(true);
        resumeButton.gameObject.SetActive(false);
        gm.ResumeGame();
    }

}
