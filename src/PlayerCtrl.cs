/*
 * Handles player input and the game-over flow. FixedUpdate moves from the horizontal axis, or
 * toward the cursor while the left button is held. Update handles attack (Fire2 or E) and hiding
 * (S). Damage costs score rather than health, and a score at or below zero runs EndGame once.
 * EndGame slows time, freezes the body, spawns souls every second and shows the game-over menu,
 * saving the highscore. ScoreManager is expected on the same object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(MovementCtrl))]
[RequireComponent(typeof(CombatCtrl))]
public class PlayerCtrl : MonoBehaviour {

    public Transform gmOverMenu;
    private MovementCtrl _movementCtrl;
    private CombatCtrl _combatCtrl;
    private VillianVoice _villianVoice;
    [HideInInspector]
    public bool isEndGame = false;

	void Start () {
        _movementCtrl = GetComponent<MovementCtrl>();
        _combatCtrl = GetComponent<CombatCtrl>();
        _villianVoice = GetComponentInChildren<VillianVoice>();
    }

    void FixedUpdate () {
        if (Input.GetAxisRaw("Horizontal") != 0){
            _movementCtrl.TryToMove(Input.GetAxisRaw("Horizontal"));
		}else if (Input.GetMouseButton(0)){
            _movementCtrl.TryToMove(Mathf.Sign(_movementCtrl.RotateToMouse()));
        }else{
            // Passing 0 makes Move set the animator Speed to 0.
            _movementCtrl.TryToMove(0);
        }
	}
    
    void Update()
    {
        _ProcessAttackInput();
        if (Input.GetKeyDown(KeyCode.S) && _movementCtrl.canMove){
            Hide();
            // A 10% chance of a taunt, still subject to VillianVoice's cooldown.
            if (UnityEngine.Random.Range(0, 100) < 10) _villianVoice.TryToSetClip(_villianVoice.dontUDare);
        }
    }

    public void Hide(){
        if (!IsHidden() && _movementCtrl.canMove)
            _combatCtrl.animator.SetTrigger("Hide");
    }

    public bool IsHidden(){
        // Hidden is read from animator state, so it lasts exactly while layer 0 is in the Hidden
        // state.
        return _combatCtrl.animator.GetCurrentAnimatorStateInfo(0).IsName("Hidden");
    }

    public void OnTakeDmg(){
        // Integer Range(-15, 5) excludes 5, so the loss is 16 to 35 points.
        ScoreManager.controller.RecivePoints(-20 + UnityEngine.Random.Range(-15, 5));
        // Restoring hp keeps the AliveObject from dying; score acts as the player's life.
        GetComponent<AliveObject>().hp += 50;
        Camera.main.GetComponent<Animator>().SetTrigger("HShake");
        // RecivePoints may already have called EndGame on a negative score; the isEndGame guard
        // makes the second call return.
        if (ScoreManager.controller.score <= 0) EndGame();
        else {
            _combatCtrl.animator.SetTrigger("BeingHit");
            if (GetComponent<ScoreManager>().IsLow()) _villianVoice.TryToSetClip(_villianVoice.lowHealth);
        }
    }

    public void EndGame()
    {
        if (isEndGame) return;
        isEndGame = true;
        Debug.Log("Game Over");
        // Survival time, endGame minus startGame, becomes the saved score.
        ScoreManager.controller.endGame = Time.time;
        // Invoke and InvokeRepeating run on scaled time, so after halving, the 1.5 s menu delay
        // takes about 3 real seconds.
        Time.timeScale*=0.5f;
        Camera.main.fieldOfView = 25;
        GetComponent<Collider2D>().enabled = false;
        GetComponent<Rigidbody2D>().isKinematic = true;
        _movementCtrl.canMove = false;
        _combatCtrl.animator.SetTrigger("Die");
        GameObject.Find("Darken").GetComponent<Animator>().SetTrigger("darken");
        InvokeRepeating("SpawnSoul", 0, 1);
        Invoke("GameOverMenuAppear", 1.5f);
        Invoke("_ForceLaugh", 0.4f);
    }

    void _ForceLaugh()
    {
        _villianVoice.SetNewClip(_villianVoice.laugh);
    }

    void SpawnSoul(){
        // Reuses the soul prefab referenced by the GoodGuyAI on the SpawnerGoodGuysR spawner's
        // prefab.
        GameObject soul = GameObject.Find("SpawnerGoodGuysR").GetComponent<Spawner>().prefab.GetComponent<GoodGuyAI>().soulPrefa;
        Transform newSoul = Instantiate(soul).transform;
        Vector3 randPos = transform.position;
        newSoul.GetComponentInChildren<Animator>().speed*=2.0f;
        // Random offset: x in [-1, 1), y in [0, 2).
        randPos.x+= UnityEngine.Random.Range(-1, 1f);
        randPos.y+= UnityEngine.Random.Range(0f, 2f);
        newSoul.position = randPos;
        // Mathf.Sign(0) is 1, so a 0 leaves the soul facing right and -1 flips it.
        MovementCtrl.RotateObj(newSoul, UnityEngine.Random.Range(0, 2) == 0 ? -1 : 0);
    }

    void _ProcessAttackInput(){
        // Fire2 is polled as an axis, so holding it retries every frame; TryToAttack's cooldown
        // limits actual attacks.
        if (Input.GetAxisRaw("Fire2") != 0 || Input.GetKeyDown(KeyCode.E)){
            if (_movementCtrl.canMove){
                Attack();
            }
        }
    }

    public void Attack(){
        if (!_movementCtrl.canMove) return;
        _combatCtrl.TryToAttack();
        Camera.main.GetComponent<Animator>().SetTrigger("Shake");
        // The voice line plays only if a target is in front at the moment of attacking.
        if (_combatCtrl.AnyTargetInRange()) _villianVoice.OnAttack();
    }

    void GameOverMenuAppear(){
        
        // Compares stored whole seconds with this run's survival time; a new best is saved
        // truncated to int and unlocks a random plot piece.
        if (PlayerPrefs.GetInt("highscore", 0) < ScoreManager.controller.GetSaveScore()){
            PlayerPrefs.SetInt("highscore", (int)ScoreManager.controller.GetSaveScore());
            PlayerPrefs.Save();
            int plotIndex = PlotCtrl.AddRandomPlot();
            // A plotIndex of 0 or less shows no message.
            if (plotIndex > 0) GameObject.Find("PlotRecive").GetComponent<UnityEngine.UI.Text>().text = "You've discovered the " + plotIndex.ToString() + " part of the story";
        }
        PlayerPrefs.Save();

        // Hides the in-game score by making its text fully transparent.
        GameObject.Find("Score").GetComponent<UnityEngine.UI.Text>().color = new Color(0,0,0,0);

        gmOverMenu.Find("Texts").Find("Highscore").GetComponent<UnityEngine.UI.Text>().text = "Highscore: " + PlayerPrefs.GetInt("highscore").ToString() + "s";
        gmOverMenu.Find("Texts").Find("Yourscore").GetComponent<UnityEngine.UI.Text>().text = "Your score: " + ((int)ScoreManager.controller.GetSaveScore()).ToString() + "s";
        gmOverMenu.GetComponent<Animator>().SetTrigger("Appear");
    }

    public void Restart(){
        SceneManager.LoadScene("Jungle");
        // Resets the time scale that EndGame halved.
        Time.timeScale = 1;
    }

    public void ToMainMenu(){
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenu");
    }

    public void QuitGame(){
        Time.timeScale = 1;
        Application.Quit();
    }
}
