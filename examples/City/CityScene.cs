/*
 * Builds the whole city scene in code after resetting the host. It creates a GameRules object
 * holding the tuning values, then the camera, music and HUD canvas, and two looping patrol
 * circuits. It adds the police station and crowd manager with their prefabs, four doors, nine
 * posters, the player's home, one building, the player and the statistics object. Prefabs come
 * from Template, which leaves them inactive, and are passed to Host.MarkTemplate. The waypoints
 * are created before the PolicemenManager that gathers them by tag in its Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Does the Unity host's part of loading the city scene: builds it, and the prefabs it uses, out of the
// game's own scripts, with the tags, names and fields that the scripts look up (x is east, z is north).
public static class CityScene {

	public static void Build() {
		Host.ResetScene();

		// Other scripts copy these values out. PolicemenManager.Start, for one, takes
		// InitialPolicemenCount 2 and PolicemenSpawnWait 1, so two policemen leave the station at
		// start and later reinforcements leave one second apart.
		GameRulesScript rules = Make("GameRules", Vector3.zero, "GameRules").AddComponent<GameRulesScript>();
		rules.MusicOn = true;
		rules.AdjustableInGame = true;
		rules.AdjustStep = 0.5f;
		rules.CameraSize = 8;
		rules.CitizenSpeed = 1.5f;
		rules.PolicemenSpeed = 2;
		rules.PlayerSpeed = 2;
		rules.PlayerRunSpeed = 4;
		rules.MaxStamina = 3;
		rules.SprayDelay = 1;
		rules.ChangeDelay = 1;
		rules.FriskingDelay = 2;
		rules.SprayDist = 1;
		rules.HomeEnterDist = 1.5f;
		rules.CitizenSpawnWait = 3;
		rules.PolicemenSpawnWait = 1;
		rules.InitialPolicemenCount = 2;
		rules.PolicemenSpawnPatternChange = 1;
		rules.PolicemenSpawnSprayingSeen = 2;
		rules.PolicemenSpawnPoster = 1;
		rules.PlayerInitialPatID = 0;
		// canvasController.Start turns this into the list of enabled pattern indices, here 0 to 5.
		rules.UsedPatterns = new bool[] { true, true, true, true, true, true, false, false, false, false };

		GameObject camera = Make("Main Camera", new Vector3(0, 10, -10), "MainCamera");
		camera.transform.rotation = Quaternion.Euler(45, 0, 0);
		camera.AddComponent<Camera>();
		Make("Music", Vector3.zero, "MainMusic").AddComponent<AudioSource>().Play();

		GameObject menu = Make("MainMenu", Vector3.zero, "MainMenu");
		menu.AddComponent<Canvas>();
		canvasController canvas = menu.AddComponent<canvasController>();
		canvas.scoreText = Make("ScoreText", Vector3.zero, null, menu).AddComponent<Text>();
		canvas.postersText = Make("PostersText", Vector3.zero, null, menu).AddComponent<Text>();
		canvas.scorePanel = Make("ScorePanel", Vector3.zero, null, menu);
		canvas.scorePanelText = canvas.scorePanel.AddComponent<Text>();
		// Both panels start hidden; Program reads their activeSelf to report whether the player
		// won or was caught.
		canvas.scorePanel.SetActive(false);
		canvas.endPanel = Make("EndPanel", Vector3.zero, null, menu);
		canvas.endPanel.AddComponent<Text>().text = "Caught! The police took your hat.";
		canvas.endPanel.SetActive(false);

		// two circuits of waypoints, east and west of the player's street
		for (int circuit = 0; circuit < 2; circuit++) {
			// Circuit 0 starts at x 5 and extends east to x 8, circuit 1 mirrors it from x -5 west
			// to -8; both run from z 3 down to -4.
			float x = circuit == 0 ? 5 : -5, side = circuit == 0 ? 3 : -3;
			var route = new List<Waypoint>();
			foreach (Vector3 position in new[] { new Vector3(x, 0, 3), new Vector3(x, 0, -4), new Vector3(x + side, 0, -4), new Vector3(x + side, 0, 3) }) {
				Waypoint waypoint = Make("Waypoint", position, "Waypoint").AddComponent<Waypoint>();
				waypoint.CircuitIndex = circuit;
				route.Add(waypoint);
			}
			for (int i = 0; i < route.Count; i++) {
				// Each waypoint's only successor is the next corner, and the modulo sends the
				// fourth back to the first, so GetRandomSuccessor has one choice and the loop is
				// walked in order.
				route[i].Successors = new[] { route[(i + 1) % route.Count] };
			}
		}

		GameObject station = Make("PolicemenManager", new Vector3(0, 0, 10), "PoliceManagerTag");
		PolicemenManager manager = station.AddComponent<PolicemenManager>();
		manager.PolicemanPrefab = PolicemanPrefab(rules);

		GameObject crowd = Make("CrowdManager", Vector3.zero, "CrowdManagerTag");
		crowd.AddComponent<CrowdManager>().CitizenPrefab = CitizenPrefab(rules);
		foreach (Vector3 position in new[] { new Vector3(-10, 0, -8), new Vector3(-10, 0, 8), new Vector3(10, 0, -8), new Vector3(10, 0, 8) }) {
			// The two west doors, at x -10, form group 0 and the two east ones group 1.
			Make("Door", position, "CrowdGenerator").AddComponent<DoorGroup>().Group = position.x < 0 ? 0 : 1;
		}

		// Nine places; canvasController starts its posters counter at a fixed 9 rather than
		// counting these, so the two must change together.
		Vector3[] posterPlaces = {
			new Vector3(2.5f, 0, 0.5f), new Vector3(0, 0, -3), new Vector3(-3, 0, -3), new Vector3(3, 0, -3), new Vector3(6, 0, 0),
			new Vector3(-6, 0, 0), new Vector3(0, 0, -6), new Vector3(6, 0, -6), new Vector3(-6, 0, -6)
		};
		var posters = new GameObject[posterPlaces.Length];
		for (int i = 0; i < posters.Length; i++) {
			posters[i] = Make("Poster" + i, posterPlaces[i], "Poster");
			posters[i].AddComponent<SpriteRenderer>().color = Color.grey;
			posters[i].AddComponent<BoxCollider>();
			// Scores cycle by index: Poster0 gives 10, Poster1 20, Poster2 30, Poster3 10 again,
			// and so on.
			posters[i].AddComponent<PosterScript>().Score = 10 * (1 + i % 3);
		}

		Make("PlayersHome", new Vector3(-2.5f, 0, 0), "PlayersHome").AddComponent<BoxCollider>();

		GameObject building = Make("Building", new Vector3(0, 0, 4), null);
		building.layer = LayerMask.NameToLayer("Buildings");
		// Scaled from the unit box collider, the building is a wall from x -3 to 3 and z 3.5 to
		// 4.5.
		building.transform.localScale = new Vector3(6, 2, 1);
		building.AddComponent<BoxCollider>();

		GameObject player = Make("Player", Vector3.zero, "Player");
		player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		MakeHumanoid(player, Humanoid.Types.Player);
		PlayerMovement movement = player.AddComponent<PlayerMovement>();
		// Make places children in the player's local space: the cloud floats 1.5 above the player,
		// and the stamina bar sits 0.5 east and 0.5 up.
		movement.ChangingCloud = Make("ChangingCloud", new Vector3(0, 1.5f, 0), null, player);
		movement.ChangingCloud.AddComponent<SpriteRenderer>();
		movement.StaminaBar = Make("StaminaBar", new Vector3(0.5f, 0.5f, 0), null, player);
		movement.StaminaBar.AddComponent<SpriteRenderer>();
		movement.sprayingSound = new AudioClip { name = "spraying" };
		movement.runningSound = new AudioClip { name = "running" };
		movement.changingSound = new AudioClip { name = "changing" };
		PlayerInteractions interactions = player.AddComponent<PlayerInteractions>();
		interactions.Posters = posters;
		interactions.SprayDist = rules.SprayDist;
		interactions.PoliceMan = manager;
		interactions.PolicemenSeeingHim = new List<Policeman>();

		GameObject statistics = Make("CityStatistics", Vector3.zero, null);
		GameObject prompt = Template("EndOfDayPrompt");
		prompt.AddComponent<Canvas>();
		prompt.AddComponent<EndOfDayPromptScript>();
		Host.MarkTemplate(prompt);
		statistics.AddComponent<CityStatistics>().EndPromptPrefab = prompt;
	}

	/// <summary>
	/// Parents without keeping the world position, then sets localPosition. Position is therefore
	/// an offset from the parent when there is one and a world position otherwise; a null tag keeps
	/// the default tag.
	/// </summary>
	static GameObject Make(string name, Vector3 position, string tag, GameObject parent = null) {
		var go = new GameObject(name);
		if (tag != null) {
			go.tag = tag;
		}
		if (parent != null) {
			go.transform.SetParent(parent.transform, false);
		}
		go.transform.localPosition = position;
		return go;
	}

	// a prefab is built inactive, so that no message reaches it
	static GameObject Template(string name) {
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static Humanoid MakeHumanoid(GameObject go, Humanoid.Types type) {
		GameObject sprite = Make("Sprite", Vector3.zero, null, go);
		sprite.AddComponent<SpriteRenderer>();
		sprite.AddComponent<Animator>();
		HumanoidAnimator animator = sprite.AddComponent<HumanoidAnimator>();
		sprite.AddComponent<IsometricSpriteRenderer>();
		Humanoid humanoid = go.AddComponent<Humanoid>();
		humanoid.HasHat = true;
		humanoid.Type = type;
		humanoid.Animator = animator;
		return humanoid;
	}

	/// <summary>
	/// Each copy walks at PolicemenSpeed 2 and sees 60 degrees up to 4 units. SpawnPolicemenPoster
	/// reads the SeekingPattern 5 set here from the prefab.
	/// </summary>
	static GameObject PolicemanPrefab(GameRulesScript rules) {
		GameObject policeman = Template("Policeman");
		policeman.tag = "Policeman";
		policeman.AddComponent<NavMeshAgent>().speed = rules.PolicemenSpeed;
		policeman.AddComponent<Rigidbody>();
		policeman.AddComponent<LineRenderer>();
		policeman.AddComponent<AudioSource>().clip = new AudioClip { name = "whistle" };
		FieldOfVision vision = policeman.AddComponent<FieldOfVision>();
		vision.FOV = 60;
		vision.Distance = 4;
		MakeHumanoid(policeman, Humanoid.Types.Policeman);
		GameObject bubble = Make("PatternBubble", new Vector3(0, 1.5f, 0), null, policeman);
		bubble.AddComponent<SpriteRenderer>();
		bubble.AddComponent<PatternBubbleScript>();
		policeman.AddComponent<Policeman>().FriskingDelay = rules.FriskingDelay;
		Host.MarkTemplate(policeman);
		policeman.GetComponent<Policeman>().SeekingPattern = 5;
		return policeman;
	}

	static GameObject CitizenPrefab(GameRulesScript rules) {
		GameObject citizen = Template("Citizen");
		citizen.tag = "Crowd";
		citizen.AddComponent<SphereCollider>();
		citizen.AddComponent<Citizen>();
		// This method adds no NavMeshAgent, so one must already be on the object once Citizen is
		// added, or this line fails.
		citizen.GetComponent<NavMeshAgent>().speed = rules.CitizenSpeed;
		MakeHumanoid(citizen, Humanoid.Types.Citizen);
		Host.MarkTemplate(citizen);
		return citizen;
	}
}
