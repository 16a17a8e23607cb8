/*
 * Tests police behaviour on the shared City scene. Each test sets Rules before its first Frames
 * call, places policemen and citizens by hand, then runs frames, some with named inputs held. The
 * assertions check policeman states, what the player's interactions record, the gizmo lines each
 * policeman draws, and the reinforcements that arrive.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Patrol, vision, pursuit and frisk, poster report
public class PoliceTests : City
{
	PlayerInteractions Interactions { get { return Player.GetComponent<PlayerInteractions>(); } }

	public PoliceTests()
	{
		// Set in the constructor, so each test starts with this citizen spawn wait before any
		// frame runs.
		Rules.CitizenSpawnWait = 1000;
	}

	// the places that the policeman's gizmos draw a line of sight to, seen (white) or in the cone
	static Vector3[] Lines(Policeman policeman, bool seen)
	{
		// Start points are compared exactly with Vector3.Equals, so a line counts only if it
		// begins at the policeman's current position.
		return Host.GizmoLines.Where(l => l.from.Equals(policeman.transform.position) && (seen ? l.color.Equals(Color.white) : l.color.Equals(Color.grey)))
			.Select(l => l.to).ToArray();
	}

	/// <summary>
	/// Builds a citizen from the CrowdManager prefab that stays where it is put. Its pattern,
	/// target door and Walking status are already set, so it can be looked at or frisked.
	/// </summary>
	static Humanoid PlaceCitizen(Vector3 place, int pattern)
	{
		var go = (GameObject)Object.Instantiate(GameObject.FindGameObjectWithTag("CrowdManagerTag").GetComponent<CrowdManager>().CitizenPrefab, place, Quaternion.identity);
		// With speed zero the citizen moves only when a test sets its transform.
		go.GetComponent<NavMeshAgent>().speed = 0;
		go.GetComponent<Humanoid>().Pattern = pattern;
		go.GetComponent<Citizen>().TargetDoor = GameObject.FindGameObjectWithTag("CrowdGenerator");
		go.GetComponent<Citizen>().Status = Citizen.State.Walking;
		return go.GetComponent<Humanoid>();
	}

	[Fact]
	public void PatrolsFromWaypointToASuccessor()
	{
		Frames(1);
		Policeman policeman = Policemen[0].GetComponent<Policeman>();
		int changes = 0;
		// Over 600 frames, every waypoint change must be to a successor of the old waypoint, and
		// the policeman must be within 0.4 of the old one when it changes. At least three changes
		// must happen.
		for (int i = 0; i < 600; i++)
		{
			Waypoint before = policeman.CurrentWaypoint;
			Frames(1);
			if (policeman.CurrentWaypoint == before) continue;
			changes++;
			Assert.Contains(policeman.CurrentWaypoint, before.Successors);
			Assert.True((policeman.transform.position - before.transform.position).magnitude < 0.4f);
		}
		Assert.True(changes >= 3);
	}

	[Fact]
	public void SeesThePlayerInHisConeUntilHeLeavesIt()
	{
		// Cleared before the first frame, so the policemen in the test are only the ones placed by
		// hand.
		Rules.InitialPolicemenCount = 0;
		Frames(1);
		Policeman policeman = PlacePoliceman(new Vector3(0, 0, -3), Vector3.zero);
		Frames(2);
		Assert.Equal(1, Interactions.SeenByPolicemen);
		Assert.Equal(policeman, Interactions.PolicemenSeeingHim.Single());
		Assert.True(policeman.GetComponent<LineRenderer>().enabled);
		Assert.Contains(Player.transform.position, Lines(policeman, true));
		Assert.Contains(Host.GizmoLines, l => l.color.Equals(Color.black));
		// After 45 frames with Horizontal=1, the player must be out of sight and the policeman's
		// LineRenderer off.
		Frames(45, "Horizontal=1");
		Assert.Equal(0, Interactions.SeenByPolicemen);
		Assert.Empty(Interactions.PolicemenSeeingHim);
		Assert.False(policeman.GetComponent<LineRenderer>().enabled);
	}

	[Fact]
	public void DoesNotSeeBehindBeyondAsideOrThroughABuilding()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(1);
		Player.transform.position = new Vector3(0, 0, 2.8f);
		// Each of the four policemen fails one case. The first faces away from the player. The
		// second is 5.0 away. The third faces off to the side. The fourth is 2.7 away with the
		// building between them.
		PlacePoliceman(new Vector3(0, 0, 0), new Vector3(0, 0, -3));
		PlacePoliceman(new Vector3(0, 0, -2.2f), Player.transform.position);
		PlacePoliceman(new Vector3(0, 0, 0), new Vector3(3, 0, 3.8f));
		PlacePoliceman(new Vector3(0, 0, 5.5f), Player.transform.position);
		Frames(3);
		Assert.Equal(0, Interactions.SeenByPolicemen);
		// With the building gone, exactly one policeman sees the player: the one at z 5.5.
		GameObject.Find("Building").SetActive(false);
		Frames(2);
		Assert.Equal(1, Interactions.SeenByPolicemen);
	}

	[Fact]
	public void LooksAtHattedCitizensSprayedPostersAndTheHome()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(1);
		Player.transform.position = new Vector3(0, 0, -10);
		GameObject.Find("Poster1").GetComponent<PosterScript>().Sprayed = true;
		GameObject.Find("Poster2").transform.position = new Vector3(0.5f, 0, -2.5f);
		// Both citizens share pattern 0 and differ only in the hat. Poster2 is in view but
		// unsprayed.
		Humanoid hatted = PlaceCitizen(new Vector3(-1, 0, -2), 0), hatless = PlaceCitizen(new Vector3(1, 0, -2), 0);
		hatless.HasHat = false;
		Policeman policeman = PlacePoliceman(Vector3.zero, new Vector3(0, 0, -3));
		Frames(3);
		// Both white and grey lines count as looked at.
		Vector3[] looked = Lines(policeman, true).Concat(Lines(policeman, false)).ToArray();
		Assert.Contains(hatted.transform.position, looked);
		Assert.Contains(GameObject.Find("Poster1").transform.position, looked);
		Assert.DoesNotContain(hatless.transform.position, looked);
		Assert.DoesNotContain(GameObject.Find("Poster2").transform.position, looked);
		Policeman atHome = PlacePoliceman(new Vector3(-2.5f, 0, 3), new Vector3(-2.5f, 0, 0));
		Frames(3);
		Assert.Contains(GameObject.Find("PlayersHome").transform.position, Lines(atHome, true));
	}

	[Fact]
	public void SeesTheSuspiciousBeforeTheNearer()
	{
		Rules.InitialPolicemenCount = 0;
		Rules.ChangeDelay = 5;
		Frames(1);
		Humanoid citizen = PlaceCitizen(new Vector3(0, 0, -1.5f), 0);
		// The citizen is 1.5 from the policeman and the player 3.0. The player is placed only once
		// the policeman is already looking.
		Player.transform.position = new Vector3(3, 0, 0);
		Policeman policeman = PlacePoliceman(new Vector3(0, 0, -3), Vector3.zero);
		Frames(3);
		Player.transform.position = Vector3.zero;
		Frames(3);
		// The nearer citizen holds the white line. The player gets only a grey one until Change1
		// makes him suspicious.
		Assert.Equal(new[] { citizen.transform.position }, Lines(policeman, true));
		Assert.Equal(new[] { Vector3.zero }, Lines(policeman, false));
		Assert.Equal(0, Interactions.SeenByPolicemen);
		Frames(3, "Change1");
		Assert.Equal(1, Interactions.SeenByPolicemen);
		Assert.Equal(Policeman.State.Pursuit, policeman.Status);
	}

	[Fact]
	public void ChasesAndFrisksThePlayerSeenChanging()
	{
		Rules.InitialPolicemenCount = 0;
		Rules.ChangeDelay = 5;
		Frames(2, "Change1");
		Policeman policeman = PlacePoliceman(new Vector3(0, 0, -3), Vector3.zero);
		policeman.GetComponent<NavMeshAgent>().speed = 2;
		// From 3 units away at speed 2, 40 frames of pursuit end in a frisk that freezes the
		// player's movement.
		Frames(3, "Change1");
		Assert.Equal(Policeman.State.Pursuit, policeman.Status);
		Assert.True(policeman.GetComponent<AudioSource>().isPlaying);
		Frames(40, "Change1");
		Assert.Equal(Policeman.State.Frisking, policeman.Status);
		Assert.False(Player.GetComponent<PlayerMovement>().enabled);
		Assert.Equal("hatoff", policeman.GetComponent<Humanoid>().Animator.SelectedAnimation);
		// After 31 more frames the hat is gone and the end panel shows.
		Frames(31);
		Assert.False(Player.GetComponent<Humanoid>().HasHat);
		Assert.True(Canvas.endPanel.activeSelf);
	}

	[Fact]
	public void FrisksACitizenWhoWalksOnAndSearchesALostOne()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(1);
		Player.transform.position = new Vector3(0, 0, -10);
		Humanoid citizen = PlaceCitizen(new Vector3(0, 0, 2), 5);
		Policeman policeman = PlacePoliceman(new Vector3(0, 0, 4.5f), Vector3.zero);
		policeman.GetComponent<NavMeshAgent>().speed = 2;
		Frames(40);
		Assert.Equal(Policeman.State.Frisking, policeman.Status);
		Assert.False(citizen.GetComponent<Citizen>().enabled);
		// 70 frames after the frisk starts, the citizen has lost his hat, walks again, and the
		// policeman is back on patrol.
		Frames(70);
		Assert.False(citizen.HasHat);
		Assert.True(citizen.GetComponent<Citizen>().enabled);
		Assert.Equal(Policeman.State.Patrol, policeman.Status);

		Humanoid runaway = PlaceCitizen(new Vector3(-1, 0, 0), 5);
		policeman.GetComponent<NavMeshAgent>().speed = 0;
		policeman.transform.position = new Vector3(-1, 0, 3);
		policeman.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
		Frames(2);
		Assert.Equal(Policeman.State.Pursuit, policeman.Status);
		// Teleporting the runaway 5.5 away turns the pursuit into a search.
		runaway.transform.position = new Vector3(-1, 0, -2.5f);
		Frames(2);
		Assert.Equal(Policeman.State.Search, policeman.Status);
		// Without a hat the runaway is no longer sought, so the search ends in LookingOut. The
		// policeman turns within 15 frames and is back on patrol 90 frames later.
		runaway.HasHat = false;
		policeman.GetComponent<NavMeshAgent>().speed = 2;
		Frames(90);
		Assert.Equal(Policeman.State.LookingOut, policeman.Status);
		Vector3 facing = policeman.transform.forward;
		Frames(15);
		Assert.NotEqual(facing, policeman.transform.forward);
		Frames(90);
		Assert.Equal(Policeman.State.Patrol, policeman.Status);
	}

	[Fact]
	public void ReportsASprayedPosterAndPoliceCome()
	{
		Rules.InitialPolicemenCount = 0;
		// 30 frames walking right, then 40 frames spraying, sprays Poster0 before the player is
		// moved away.
		Frames(30, "Horizontal=1");
		Frames(40, "Spraying");
		Player.transform.position = new Vector3(0, 0, -10);
		PlacePoliceman(new Vector3(2.5f, 0, 3), new Vector3(2.5f, 0, 0));
		Frames(3);
		Assert.True(GameObject.Find("Poster0").GetComponent<PosterScript>().Reported);
		// Reporting the poster brings a second policeman beyond the one placed.
		Assert.Equal(2, Policemen.Length);
	}

	[Fact]
	public void ReinforcementsComeSpawnWaitApartToTheNearestWaypoint()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(1);
		// The first policeman appears at once. The second is still absent after 29 more frames and
		// arrives within 2 more.
		Manager.SpawnPolicemenSpraying(new Vector3(-8, 0, -3), 3);
		Assert.Single(Policemen);
		Frames(29);
		Assert.Single(Policemen);
		Frames(2);
		Assert.Equal(2, Policemen.Length);
		foreach (GameObject go in Policemen)
		{
			Policeman policeman = go.GetComponent<Policeman>();
			// (-8,0,-4) is the waypoint nearest the spray point (-8,0,-3).
			Assert.Equal(new Vector3(-8, 0, -4), policeman.CurrentWaypoint.transform.position);
			Assert.Equal(3, policeman.SeekingPattern);
			Assert.Equal("Pattern_3_200x200_circular", go.GetComponentInChildren<PatternBubbleScript>().GetComponent<SpriteRenderer>().sprite.name);
		}
	}
}
