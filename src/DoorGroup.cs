/*
 * Tags a door with a group number that CrowdManager compares when picking targets.
 */
using UnityEngine;

public class DoorGroup : MonoBehaviour {

	public int Group;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
