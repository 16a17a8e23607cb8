/*
 * Billboards the object: each LateUpdate it turns to face the same way as the main camera, with
 * the camera's up as its up, so the sprite stays square to the view; nothing happens when there is
 * no camera tagged MainCamera.
 */
using UnityEngine;

public class IsometricSpriteRenderer : MonoBehaviour {

    GameObject sourceTransformObject;
    Rigidbody sourceRigidBody;
    // Use this for initialization
	void Start () {
        if(transform.parent)
            sourceTransformObject = transform.parent.gameObject;
        else
            sourceTransformObject = gameObject;

        if(sourceTransformObject)
            sourceRigidBody = sourceTransformObject.GetComponent<Rigidbody>();


        animator = GetComponent<Animator>();
	}
	
    private Animator animator;
	// Update is called once per frame
	void LateUpdate () {
        Camera cam = Camera.main;
        if(cam) {
            transform.LookAt(transform.position + (cam.transform.rotation * Vector3.forward), 
                             cam.transform.rotation * Vector3.up);
        }
	}
}
