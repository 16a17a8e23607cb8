using UnityEngine;


/// <summary>
/// Only stores pos and scro; Start and Update do nothing.
/// </summary>
public class patternScroll : MonoBehaviour {
	public float pos;
	public GameObject scro;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
