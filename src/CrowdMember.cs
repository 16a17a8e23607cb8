/*
 * Holds a pattern number and a list of observers, and draws an editor gizmo line to each observer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrowdMember : MonoBehaviour {

	public List<GameObject> SeenBy = new List<GameObject>();
	public int Pattern;
	
	void Start () {
	
	}

	void Update () {
	
	}

	void OnDrawGizmos()
	{
		foreach (GameObject go in SeenBy)
		{
			Gizmos.DrawLine (transform.position, go.transform.position);
		}
	}
}
