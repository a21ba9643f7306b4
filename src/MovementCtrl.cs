/*
 * Handles horizontal movement and facing for characters. Facing is the sign of localScale.x:
 * GetRight reads it and RotateObj writes it, so forward rays cast by other classes follow the same
 * flip. Move scales input by movementSpeed, turns to face the move and drives the animator Speed
 * parameter. The Try variants only move living objects. Anything that falls below the HellPoint
 * object is destroyed.
 */
using UnityEngine;

public class MovementCtrl : MonoBehaviour {

    public float movementSpeed = 0.2f;
    private Animator animator;
    private AliveObject aliveObj;
    public bool canMove = true;
    private Transform hellPoint;

	void Start () {
        aliveObj = GetComponent<AliveObject>();
        animator = aliveObj.animator;
        // A scene object named HellPoint must exist, or Start throws.
        hellPoint = GameObject.Find("HellPoint").transform;
    }

    void LateUpdate(){
        if (transform.position.y < hellPoint.position.y) Destroy(gameObject);
    }

    public float DistToFrontObstacle(){
        RaycastHit2D hit = Physics2D.Raycast(transform.position, GetRight(transform), 1000, 1 << LayerMask.NameToLayer("Obstacle"));
        // 10000 stands for no obstacle within the 1000-unit ray.
        if (hit.collider == null) return 10000;
        Bounds bnd = transform.GetComponent<Collider2D>().bounds;
        Vector3 pt = bnd.ClosestPoint(hit.point);
        Debug.Log(pt.x - hit.point.x);
        // Horizontal gap between the closest point of this collider's bounds and the obstacle hit
        // point.
        return Mathf.Abs(pt.x - hit.point.x);
    }

    public void Move(float deltaX){
		deltaX *= movementSpeed;
		// Zero input stops the walk animation even when canMove is false.
		if (deltaX == 0)
		{
			animator.SetFloat ("Speed", 0);
			return;
		}
        if (canMove){
            RotateToPoint(deltaX);
            transform.Translate (Vector3.right * deltaX);
            animator.SetFloat ("Speed", 100);
        }
    }

    public void TryToMoveForward(){
        // GetRight gives ±1, so this moves movementSpeed units per call in the facing direction.
        if (aliveObj != null && aliveObj.IsAllive())
            Move(GetRight(transform).x);
    }

    public void TryToMove(float deltaX){
        if (aliveObj != null && aliveObj.IsAllive())
            Move(deltaX);
    }

    public void RotateToPoint(float deltaX){
        RotateObj(transform, (int)Mathf.Sign(deltaX));
    }

    public float RotateToMouse(){
        Ray mousRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        // A point 10 units along the mouse ray; only its x relative to this object is used.
        Vector3 mpos = mousRay.origin + mousRay.direction * 10;
        float deltaX = mpos.x - transform.position.x;
        RotateToPoint(deltaX);
        return deltaX;
    }

    public bool ObstacleInFront(float distance = 2){
        RaycastHit2D hit = Physics2D.Raycast(transform.position, GetRight(transform), distance, 1 << LayerMask.NameToLayer("Obstacle"));
        return hit.collider != null;
    }

    public void RotateAround(){
        // Faces toward world x = 0: at x 5 it faces left; at exactly 0 Mathf.Sign gives 1, facing
        // right.
        RotateObj(transform, (int)Mathf.Sign(-transform.position.x));
    }

    static public void RotateObj(Transform obj, int rot){
        Vector3 scale = obj.localScale;
        // Keeps the scale magnitude and only sets its sign.
        scale.x = Mathf.Sign(rot) * Mathf.Abs(scale.x);
        obj.localScale = scale;
    }

    static public Vector3 GetRight(Transform obj){
        return new Vector3(Mathf.Sign(obj.localScale.x), 0, 0);
    }
}
