/*
 * Handles melee for player and enemies. A cooldown counts up to attackSpeed seconds, and
 * TryToAttack starts the attack animation only when the cooldown is full and the owner is alive.
 * AttackHit, reached through HitMoment, applies damage along a ray in the facing direction and may
 * play a villain voice line on a kill.
 */
using UnityEngine;

public class CombatCtrl : MonoBehaviour {
    public Animator animator;
    public float dmg = 30;
    public float attackRange = 1.3f;
    public float attackSpeed = 2;
    public LayerMask attackLayers;
    public string attackAnimName = "Attack";
    private float attackCd;

	void Start () {
        // Starting full lets the first attack happen immediately.
        attackCd = attackSpeed;
        if (animator == null) animator = GetComponent<AliveObject>().animator;
	}

	void Update () {
        if (attackCd < attackSpeed){
            attackCd+=Time.deltaTime;
        }
	}

    public bool AnyTargetInRange(){
        RaycastHit2D hit = Physics2D.Raycast(transform.position, MovementCtrl.GetRight(transform), attackRange, attackLayers);
        // Only the first collider hit is checked, and it must carry an AliveObject; a hidden
        // player does not count as a target.
        if (hit.collider != null && hit.collider.GetComponent<AliveObject>().IsAllive()){
            if (hit.collider.GetComponent<PlayerCtrl>() != null && hit.collider.GetComponent<PlayerCtrl>().IsHidden()) return false;
            return true;
        }
        return false;
    }

    public void Attack(){
        // The trigger only starts the animation; damage is applied separately by AttackHit.
        ResetCd();
        animator.SetTrigger(attackAnimName);
    }

    public void TryToAttack(){
        if (attackCd >= attackSpeed && GetComponent<AliveObject>().IsAllive())
            Attack();
    }

    public void AttackHit(){
        Vector3 attackDirection = MovementCtrl.GetRight(transform);
        attackDirection.x = transform.localScale.x;
        // RaycastAll damages every collider on the attack layers within range, not just the
        // nearest, and each must carry an AliveObject.
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, attackDirection, attackRange, attackLayers);
        foreach(RaycastHit2D hit in hits){
            if (hit.collider != null){
                int dir = transform.localScale.x < 0 ? -1 : 1;
                hit.collider.GetComponent<AliveObject>().TakeDamage(dmg, dir);
                VillianVoice vc = GetComponentInChildren<VillianVoice>();
                // When a hit kills and this object has a VillianVoice, a roll of 0..99 below 20 (a
                // 20% chance) plays a line.
                if (vc != null && !hit.collider.GetComponent<AliveObject>().IsAllive() && UnityEngine.Random.Range(0, 100) < 20){
                    if (hit.collider.name.Contains("HellHound")){
                        vc.PlayWithPriority(vc.dontScare);
                    }else{
                        vc.PlayWithPriority(vc.feebleEfforts);
                    }
                    vc.AfterKill();
                }
            }
        }
    }

    public void ResetCd(){
        attackCd = 0;
    }
}
