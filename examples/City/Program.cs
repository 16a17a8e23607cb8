// The start: does the Unity host's part. It builds the city scene, then reads lines
// "<frames> [input, input, ...]" and holds those inputs for that many frames of 1/30 s.
using System;
using System.Linq;
using UnityEngine;

// An optional first argument seeds Random, so the same seed and input give the same run.
if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
CityScene.Build();
Console.WriteLine("City built. Type: <frames> [input, input, ...], e.g. 30 Horizontal=1");

string line;
while ((line = Console.ReadLine()) != null)
{
	// Spaces and commas both separate words, so "30 Horizontal=1" gives the frame count 30 and the
	// single input Horizontal=1.
	string[] words = line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
	int frames;
	if (words.Length == 0) continue;
	if (!int.TryParse(words[0], out frames))
	{
		Console.WriteLine("expected: <frames> [input, input, ...]");
		continue;
	}
	Host.Hold(words.Skip(1).ToArray());
	// Each step advances 1/30 s, so 30 frames move the game one second.
	for (int i = 0; i < frames; i++) Host.Step(1f / 30);
	// Called with no inputs after the steps, so what a line holds lasts only its own frames.
	Host.Hold();

	GameObject player = GameObject.FindGameObjectWithTag("Player");
	var movement = player.GetComponent<PlayerMovement>();
	var humanoid = player.GetComponent<Humanoid>();
	var canvas = GameObject.FindGameObjectWithTag("MainMenu").GetComponent<canvasController>();
	// The score panel is checked first, so if both panels were showing the line reports won.
	string screen = canvas.scorePanel.activeSelf ? "won" : canvas.endPanel.activeSelf ? "caught" : "none";
	Console.WriteLine(string.Format(
		"t={0:0.00}s player {1} pattern {2} hat {3} {4} stamina {5:0.0} seen by {6} | score {7} posters {8} screen {9} | citizens {10} policemen {11}",
		Time.time, player.transform.position, humanoid.Pattern, humanoid.HasHat ? "on" : "off", movement.CurrentState,
		movement.CurrentStamina, player.GetComponent<PlayerInteractions>().SeenByPolicemen, canvas.score, canvas.rPost, screen,
		GameObject.FindGameObjectsWithTag("Crowd").Length, GameObject.FindGameObjectsWithTag("Policeman").Length));
}
