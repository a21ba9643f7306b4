/*
 * Handles the main menu. On start it pauses background music while the intro story clip plays and
 * resumes it after that clip's length. It also shows the saved highscore in seconds. The buttons
 * start the Jungle scene, reveal the plot panel or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class MaineMenuButtonManager : MonoBehaviour {

    void Start(){
        FindObjectOfType<BackGroundMusic>()._audioSource.Pause();
        Invoke("ResumeBackgroundMusic", GameObject.Find("IntroPlotStory").GetComponent<AudioSource>().clip.length);
        GameObject.Find("Highscore").GetComponent<UnityEngine.UI.Text>().text = "Highscore: " + PlayerPrefs.GetInt("highscore", 0).ToString() + "s";
    }

    void ResumeBackgroundMusic(){
        FindObjectOfType<BackGroundMusic>()._audioSource.Play();
    }

    public void StartGame(){
        FindObjectOfType<BackGroundMusic>()._audioSource.UnPause();
        SceneManager.LoadScene("Jungle", LoadSceneMode.Single);
    }

    public void ShowPlot(){
        RectTransform plot = FindObjectOfType<PlotCtrl>().GetComponent<RectTransform>();
        // Places the plot panel at its parent's local origin.
        plot.localPosition = Vector3.zero;
    }

    public void QuitGame(){
        Application.Quit();
        Debug.Log("Quit: Will only work when the game is built");
    }
}
