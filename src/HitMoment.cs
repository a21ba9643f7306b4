/*
 * Relays HitTouch to the assigned CombatCtrl, so damage lands through AttackHit.
 */
using UnityEngine;

public class HitMoment : MonoBehaviour {

    public CombatCtrl combatCtrl;

    public void HitTouch(){
        combatCtrl.AttackHit();
    }

}
