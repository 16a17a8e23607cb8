/*
 * Swaps the bubble's sprite to the large circular image of a given pattern, loaded from Resources
 * by name.
 */
using UnityEngine;

public class PatternBubbleScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ChangeSprite(int patternID) {
		string name= "Pattern_"+patternID+"_200x200_circular";
		Sprite patSprite = Resources.Load<Sprite>(name);
		// A missing sprite is logged, but the null is still assigned, which clears the bubble.
		if (patSprite==null) {
			Debug.LogError("PatternBubbleScript:ChangeSprite: unable to load sprite. Name: "+name+" ;");
		}
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer!=null) {
			renderer.sprite = patSprite;
		}
		else {
			Debug.LogError("PatternBubbleScript:ChagneSprite: unable to get spriterenderer.");
		}
	}
}
