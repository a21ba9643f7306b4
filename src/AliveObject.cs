/*
 * Tracks health for any damageable object and runs its death sequence. TakeDamage lowers hp after
 * armor and pushes a surviving body back. Update notices hp at or below 0.1, then fires the die
 * animation and onGotKilled once. After corpseTime seconds it fires onDieAction once.
 * DefaultOnKilledAction and DefaultDieAction are ready-made handlers for those two events.
 */
using UnityEngine;
using UnityEngine.Events;

public class AliveObject : MonoBehaviour {

    public float hp;
    public float armor;
    public float maxHp = 100;
    public UnityEvent onGotKilled;
    public UnityEvent onDieAction;
    public UnityEvent onTakingDmg;
    public string dieAnimName = "Die";
    public Animator animator;
    public Vector2 inflictedInpuls = new Vector2(20, 0);
    public const int corpseTime = 3;
    private float timeBeingDead;
    private bool hasDied;

	void Start () {
        // -1 marks "not yet dead"; the first dead frame sets it to a positive value, so the kill
        // branch runs only once.
        timeBeingDead = -1;
        hp = maxHp;
	}

	void Update () {
        if (hp <= 0.1f){
            if (timeBeingDead < 0){
                animator.SetTrigger (dieAnimName);
                timeBeingDead = Time.deltaTime;
                onGotKilled.Invoke();
            }else if (timeBeingDead < corpseTime){
                timeBeingDead+=Time.deltaTime;
            }else if (!hasDied)
            {
                hasDied = true;
                onDieAction.Invoke();
            }
        }
	}

    public bool IsAllive(){
        return hp > 0.1f;
    }

    public void TakeDamage(float _dmg, int _dir){
        // Armor scales damage by 100/(100+armor): 30 damage at armor 50 deals 20, and armor 0
        // deals it in full.
        float inflictedDmg = _dmg * (100 / (100 + armor));
        hp -= inflictedDmg;
        // A lethal hit clamps hp to 0 and skips knockback; otherwise the push is inflictedInpuls
        // times damage times dir, e.g. (400, 0) for 20 damage in direction 1.
        if (hp <= 0) hp = 0;
        else GetComponent<Rigidbody2D>().AddForce(inflictedInpuls * inflictedDmg * _dir);
        onTakingDmg.Invoke();
    }

    public void DefaultDieAction(){
        Destroy(gameObject);
    }

    public void DefaultOnKilledAction(){
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Collider2D>().enabled = false;
    }


}
