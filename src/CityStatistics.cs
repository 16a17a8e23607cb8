/*
 * Keeps a day score and a weighted table of ten spawn patterns whose weights start at 10 each and
 * sum to 100. GetRandomPattern rolls a number in 0..99 and returns the first pattern whose running
 * weight total exceeds it. UpdateProbablilities moves weight from patterns 0 and 1 to a scored
 * pattern, scaled by the remaining UnawakenedcitizensPercentil. EndOfDayPrompt spawns an
 * end-of-day canvas rendered through the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityStatistics : MonoBehaviour {

	public int PlayerScore; //Day points
	public int UnawakenedcitizensPercentil;
	public int[] PatternsProbability;
	public int NumberPattterns;
	public GameObject EndPromptPrefab;

	void Start () 
	{
		NumberPattterns = 10;
		PlayerScore = 0;
		UnawakenedcitizensPercentil = 100;

		PatternsProbability = new int[NumberPattterns]; // one time initaiziation
		PatternsProbability [0] = 10;
		PatternsProbability [1] = 10;
		PatternsProbability [2] = 10;
		PatternsProbability [3] = 10;
		PatternsProbability [4] = 10;
		PatternsProbability [5] = 10;
		PatternsProbability [6] = 10;
		PatternsProbability [7] = 10;
		PatternsProbability [8] = 10;
		PatternsProbability [9] = 10;
	}

	public void EndOfDayPrompt()
	{
		GameObject prompt;
		Canvas canvasPrompt;
		// Create PromptPanel
		prompt = Instantiate(EndPromptPrefab) as GameObject;
		if (prompt != null)
		{
			canvasPrompt = prompt.GetComponent<Canvas> ();
			// Screen-space-camera mode renders through worldCamera, which the tagged main camera
			// supplies.
			canvasPrompt.renderMode = RenderMode.ScreenSpaceCamera;
			Camera tempCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
			if (tempCam == null)
			{
				Debug.Log ("there is no main camera");
			}
			canvasPrompt.worldCamera = tempCam;
		}
		else
			Debug.Log("could not instantiate prompt");
	}

	public int GetRandomPattern()
	{
		// Example: a roll of 37 passes totals 10, 20 and 30 and stops at 40, returning 3; -1 is
		// returned only when the weights sum to no more than the roll.
		int tempRand = Random.Range (0, 100);
		int tempThreshold = 0;
		for (int i = 0; i < NumberPattterns; i++)
		{
			tempThreshold += PatternsProbability [i];
			if (tempRand < tempThreshold)
				return i;
		} 
		return -1;
	}

	public void UpdateProbablilities(int patternID, int score)
	{
		if (0 <= patternID && patternID < NumberPattterns)
		{
			// Example: score 20 at percentile 100 gives 20, so the percentile drops to 80, the
			// pattern gains 20 and patterns 0 and 1 each lose 10.
			int changeInProb = score * UnawakenedcitizensPercentil / 100;
			UnawakenedcitizensPercentil -= changeInProb;
			PatternsProbability [patternID] += changeInProb;
			if (changeInProb % 2 == 0)
			{
				PatternsProbability [0] -= changeInProb / 2;
				PatternsProbability [1] -= changeInProb / 2;
			}
			else
			{
				// For an odd change, the extra point comes off the larger of patterns 0 and 1, or
				// off pattern 1 on a tie.
				if (PatternsProbability [0] > PatternsProbability [1])
				{
					PatternsProbability [0] -= changeInProb / 2 + 1;
					PatternsProbability [1] -= changeInProb / 2;
				}
				else
				{
					PatternsProbability [0] -= changeInProb / 2;
					PatternsProbability [1] -= changeInProb / 2 + 1;
				}
			}
		}
	}

	void Update () {

	}
}
