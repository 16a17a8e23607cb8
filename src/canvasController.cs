/*
 * Holds the HUD counters. Start builds the list of enabled pattern indices from GameRules and
 * resets score and posters; setRPost and setScore change them and rewrite their texts, and
 * scoreScreen or theEndScreen shows the win or caught panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class canvasController : MonoBehaviour {

	public int selectedPatternID;
	public List<int> UsedPatternsID;
	public int rPost;
	public int score;

	// texts and panels of the canvas
	public Text scoreText;
	public Text postersText;
	public GameObject scorePanel;
	public Text scorePanelText;
	public GameObject endPanel;

	void Start () {
		GameRulesScript gameRules = GameObject.FindGameObjectWithTag("GameRules").GetComponent<GameRulesScript>();
		UsedPatternsID = new List<int>();
		for (int i = 0; i < gameRules.UsedPatterns.Length; i++) {
			if (gameRules.UsedPatterns[i]) {
				UsedPatternsID.Add(i);
			}
		}
		// A fixed start count, not taken from the posters in the scene.
		rPost = 9;
		score = 0;
		scoreText.text = "Score: " + score;
		postersText.text = "Posters: " + rPost;
	}

	// one poster less
	public void setRPost() {
		rPost--;
		postersText.text = "Posters: " + rPost;
	}

	public void setScore(int points) {
		score += points;
		scoreText.text = "Score: " + score;
	}

	// the player got home: won
	public void scoreScreen() {
		scorePanel.SetActive(true);
		scorePanelText.text = "You made it home! Score: " + score;
	}

	// the player was caught
	public void theEndScreen() {
		endPanel.SetActive(true);
	}
}
