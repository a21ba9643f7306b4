/*
 * A soul drifts diagonally upward in its facing direction and dies after lifespan seconds. When a
 * Villian-tagged collider touches it, it gives points and a laugh before dying.
 */
using UnityEngine;

public class SoulCtrl : MonoBehaviour {

    public float lifespan = 5;
    public Vector2 speed = new Vector2(0.1f, 0.05f);
    public int points = 10;
    private Animator _animator;

	void Start () {
        _animator = transform.GetComponentInChildren<Animator>();
        SetSpeed(speed);
	}

    void Update () {
        lifespan-=Time.deltaTime;
        if (lifespan < 0) Die();
    }

    void FixedUpdate(){
        transform.Translate(new Vector3(speed.x * Mathf.Sign(transform.localScale.x), speed.y, 0));
    }

    void OnTriggerEnter2D(Collider2D coll){
        if (coll.transform.tag == "Villian")
        {
            ScoreManager.controller.RecivePoints(points);
            ScoreManager.controller.GetComponentInChildren<VillianVoice>().LaughPrior();
            Die();
        }
    }

    public void SetSpeed(Vector2 _newSpeed){
        speed = _newSpeed;
    }

    void Die(){
        // A large lifespan stops Update from calling Die again, and disabling the collider
        // prevents a second collection; the object is removed 2 seconds later.
        lifespan = 999;
        GetComponent<Collider2D>().enabled = false;
        _animator.SetTrigger("Die");
        Invoke("Disappear", 2);
    }

    void Disappear(){
        Destroy(gameObject);
    }
}
