/*
 * Drives an enemy each physics step. When a target is in range and no attack is flagged, it
 * attacks and plays its sound. It keeps walking in its facing direction either way.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {

    private CombatCtrl combatCtrl;
    public float points = 100;
    public bool isAttacking = false;

	void Start () {
        combatCtrl = GetComponent<CombatCtrl>();
	}
	void FixedUpdate () {
        if (combatCtrl.AnyTargetInRange() && !isAttacking){
            // This class never clears the flag, so later steps skip the attack block until
            // something else resets it.
            isAttacking = true;
            combatCtrl.TryToAttack();
            GetComponent<AudioSource>().Play();
        }
        GetComponent<MovementCtrl>().TryToMoveForward();
	}

    void _AvoidObstacle(){
        // On an obstacle within 1.2 units ahead, it turns toward world x = 0 and resets the attack
        // cooldown.
        LayerMask layerMask = 1 << LayerMask.NameToLayer("Obstacle");
        RaycastHit2D hit = Physics2D.Raycast(transform.position, MovementCtrl.GetRight(transform), 1.2f, layerMask.value);
        if (hit.collider != null){
            GetComponent<MovementCtrl>().RotateAround();
            combatCtrl.ResetCd();
        }
    }

    public void InstantDisappear(){
        Destroy(this.gameObject);
    }
}
