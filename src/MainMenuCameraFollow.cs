/*
 * Pans the menu camera horizontally with the mouse: world x times 0.8, clamped to ±15, so a cursor
 * at x 25 stops at 15.
 */
using UnityEngine;

public class MainMenuCameraFollow : MonoBehaviour {

	void Update () {
	    Camera cam = GetComponent<Camera>();  
        Vector3 mousePos = cam.ScreenToWorldPoint (new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.nearClipPlane));
        transform.position = new Vector3(Mathf.Clamp (mousePos.x * 0.8f, -15, 15), transform.position.y, transform.position.z);
	}
}
