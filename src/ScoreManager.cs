/*
 * Treats the score as the player's life. It drains on a timer, rises when souls are collected and
 * falls on damage. Every deltaT seconds AddPointsPeriod applies scorePerDeltaT and then makes it
 * more negative, so with defaults the losses are 1, 1.005, 1.01 and so on. A score below zero is
 * clamped and ends the game; the saved score is survival time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour {

    public static ScoreManager controller;
    public float startGame;
    public float endGame;
    public float scorePerDeltaT = -1;
    public float scoreAddPeriodic = -0.005f;
    public float deltaT = 1;
    public float score;
    public int lowScore = 30;
    public float lightMult = 0.2f;
    private Text scoreTxt;
    private Animator scoreAnim;

    void Awake(){
        // Set in Awake so other objects can use controller from their Start.
        controller = this;
    }

	void Start () {
        scoreTxt = GameObject.Find("Score").GetComponent<Text>();
        scoreAnim = scoreTxt.GetComponent<Animator>();
        UpdateScore();
        InvokeRepeating("AddPointsPeriod", deltaT, deltaT);
        startGame = Time.time;
    }

    void AddPointsPeriod(){
        RecivePoints(scorePerDeltaT);
        scorePerDeltaT+= scoreAddPeriodic;
    }

    public void RecivePoints(float points){
        score+=points;
        // Light intensity follows each change: +10 points with lightMult 0.2 raises it by 2.
        GetComponentInChildren<Light>().intensity += points * lightMult;
        if (score < 0){
            score = 0;
            GetComponent<PlayerCtrl>().EndGame();
        }
        UpdateScore();
        if (IsLow()) {
            scoreAnim.SetTrigger("danger");
        } else{
            scoreAnim.SetTrigger("toggle");
        }
    }

    public void UpdateScore(){
        scoreTxt.text = ((int)score).ToString() + " dark souls";
    }

    public bool IsLow(){
        return score <= lowScore;
    }

    public float GetSaveScore()
    {
        // Only meaningful after EndGame has recorded endGame.
        return endGame - startGame;
    }
}
