using UnityEngine;

public class PosterScript : MonoBehaviour {

	public int Score;
	public bool Sprayed;
	public bool Reported;

	public void SprayIt() {
		Sprayed = true;
		GetComponent<SpriteRenderer>().color = Color.white; // the grey poster gets its colour back
	}
}
