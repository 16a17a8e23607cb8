/*
 * EndDay only logs a message, while Continue destroys the prompt object.
 */
using UnityEngine;

public class EndOfDayPromptScript : MonoBehaviour {

	public EndOfDayPromptScript() 
	{
	}

	public void EndDay()
	{
		Debug.Log ("end of day");
	}
	public void Continue()
	{
		Destroy (gameObject);
	}
}
