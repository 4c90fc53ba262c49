/*
 * Each time it is enabled it shows GameManager's score, stores it in PlayerPrefs as "hisScore" if
 * it beats the saved value, and shows the best score.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverPanel : MonoBehaviour {

    public Text scoreText;
    public Text hisScoreText;
    private GameManager gm;
    // Runs each time the panel is shown
    void OnEnable ()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        scoreText.text = gm.Score + string.Empty;

        int max = PlayerPrefs.GetInt("hisScore");
        if (gm.Score > max)
        {
            PlayerPrefs.SetInt("hisScore",gm.Score);
        }
        hisScoreText.text = PlayerPrefs.GetInt("hisScore") + string.Empty;
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void RestartButtonClick()
    {
        // Restored first because GameOver left timeScale at 0, and timeScale persists across scene
        // loads.
        Time.timeScale = 1;
        SceneManager.LoadScene(0);
    }
}
