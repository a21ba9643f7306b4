/*
 * Moves a fleeing NPC. It wanders and picks a random direction every maxTimeInADir seconds. When a
 * forward ray sees an unhidden player, it enters fear and runs away at runningSpeedMult. Fear ends
 * once the player is farther than distVillianDetect and maxTimeInFear has passed. On death it
 * spawns a soul drifting left or right and removes itself.
 */
using UnityEngine;

[RequireComponent(typeof(MovementCtrl))]
public class GoodGuyAI : MonoBehaviour {

    private MovementCtrl _movementCtrl;
    private Animator _animator;
    public float distVillianDetect = 7;
    public float runningSpeedMult = 2.0f;
    public float maxTimeInFear = 1;
    /// <summary>
    /// -1 means calm; any value from 0 upward is seconds spent afraid.
    /// </summary>
    public float fearTime = -1;
    public AliveObject villian;

    public float maxTimeInADir = 3;
    public float timeInADirection;
    public int direction = 1;

    public GameObject soulPrefa;

    void Start () {
        _movementCtrl = GetComponent<MovementCtrl>();
        _movementCtrl.canMove = true;
        _animator = GetComponent<AliveObject>().animator;
    }

    void Update(){
        timeInADirection+=Time.deltaTime;
        // Only counts while afraid, so the -1 sentinel stays put.
        if (fearTime > -0.1f) fearTime += Time.deltaTime;
    }

    void FixedUpdate(){

        // Each sighting restarts fear at 0, so a player kept in view keeps the NPC running.
        AliveObject villian = _CanSeeAVillian();
        if (villian){
            StartRunningFromVillian(villian);
        }
        RunFromVillian();
        _movementCtrl.TryToMove(direction * (fearTime < 0 ? 1.0f : runningSpeedMult));
        // While afraid, the flee direction overrides random wandering.
        if (fearTime >= 0.1f) return;
        if (timeInADirection > maxTimeInADir){
            GetRandomDirection();
        }

    }

    void AvoidObstacles(){
        if (_movementCtrl.ObstacleInFront(0.5f)){
            direction = direction == -1 ? 1 : -1;
            timeInADirection = 0;
            _movementCtrl.RotateAround();
        }
    }

    void GetRandomDirection(){
        int [] dirs = {-1, 1};
        direction = dirs[UnityEngine.Random.Range(0, 2)];
        timeInADirection = 0;
    }

    int _GetDirFromVillian(){
        if (villian != null){
            // Points away from the villain: villain at x 5 and self at x 2 gives -sign(3) = -1,
            // leftward.
            return -(int)Mathf.Sign(villian.transform.position.x - transform.position.x);
        }
        return 0;
    }

    AliveObject _CanSeeAVillian(){
        RaycastHit2D hit = Physics2D.Raycast(transform.position, MovementCtrl.GetRight(transform), distVillianDetect, 1 << LayerMask.NameToLayer("Player"));
        if (hit.collider != null && !hit.collider.GetComponent<PlayerCtrl>().IsHidden())
                return hit.collider.GetComponent<AliveObject>();
        return null;
    }

    public void RunFromVillian(){
        if (fearTime < 0) return;
        // Fear ends only when both hold: the villain is out of detection range and fear has lasted
        // longer than maxTimeInFear.
        if (Mathf.Abs(villian.transform.position.x - transform.position.x) > distVillianDetect && fearTime > maxTimeInFear){
            StopRunningFromVillian();

        }else{
            direction = _GetDirFromVillian();
        }
    }

    public void StartRunningFromVillian(AliveObject _newVillian){
        villian = _newVillian;
        fearTime = 0;
        // The animation walk speed is set to the same multiplier used for movement.
        _animator.SetFloat("WalkSpeed", runningSpeedMult);
    }

    public void StopRunningFromVillian(){
        villian = null;
        fearTime = -1;
        _animator.SetFloat("WalkSpeed", 1);
    }

    public void OnGoodGuyDie(){
        SoulCtrl soul = Instantiate(soulPrefa).GetComponent<SoulCtrl>();
        int dir = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        // Flipping the scale makes SoulCtrl drift left; otherwise it keeps the prefab's facing.
        if (dir < 0) MovementCtrl.RotateObj(soul.transform, -1);
        soul.transform.position = transform.position;
        GetComponent<AliveObject>().DefaultDieAction();
    }

    public void OnGoodGuyGotKilled(){
        GetComponent<AudioSource>().Play();
        GetComponent<AliveObject>().DefaultOnKilledAction();
    }
}
