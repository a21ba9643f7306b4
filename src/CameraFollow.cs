/*
 * Smoothly moves a camera rig so its child camera centres the target, easing toward it in
 * LateUpdate.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

    public Transform target;
    public float dampTime = 0.15f;
    private Vector3 velocity = Vector3.zero;
    private Camera _camera;

    void Start(){
        _camera = GetComponentInChildren<Camera>();
    }

    void LateUpdate()
    {
        if(target)
        {
            Vector3 point = _camera.WorldToViewportPoint(target.position);
            // Difference between the target and the world point at screen centre at the target's
            // depth; adding it to the rig position centres the target.
            Vector3 delta = target.position - _camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
            Vector3 destination = transform.position + delta;
            transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
        }
    }
}
