using System.Linq;
using UnityEngine;
using Xunit;

// Tuning keys and music, city statistics, FollowScript, PolicemanOld and CrowdMember
public class OtherTests : City
{
	PlayerMovement Movement { get { return Player.GetComponent<PlayerMovement>(); } }

	static void Press(string key, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			Frames(1, key);
			Frames(1);
		}
	}

	[Fact]
	public void TuningKeysChangeTheSettingsEverywhere()
	{
		Frames(1);
		Press("F2");
		Press("F3");
		Press("F6");
		Press("F7");
		Press("F10");
		Press("F11");
		Press("Alpha2");
		Assert.Equal((2.5f, 3.5f, 1.5f, 0.5f, 3.5f), (Movement.SpeedNotRun, Movement.SpeedRun, Movement.SprayingDelay, Movement.ChangingDelay, Movement.MaxStamina));
		Assert.All(Policemen, p => Assert.Equal((2.5f, 1.5f), (p.GetComponent<NavMeshAgent>().speed, p.GetComponent<Policeman>().FriskingDelay)));
		Press("F1", 12);
		Press("F8", 12);
		Assert.Equal((0f, 5f), (Movement.SpeedNotRun, Rules.FriskingDelay));
		Rules.PolicemenSpawnPoster = 4;
		Press("F5");
		Assert.Equal(4, Manager.SpawnPoster);
	}

	[Fact]
	public void WithoutAdjustableInGameKeysChangeNothing()
	{
		Rules.AdjustableInGame = false;
		Frames(1);
		Press("F2");
		Press("F5");
		Assert.Equal(2, Movement.SpeedNotRun);
		Assert.Equal(2, Policemen[0].GetComponent<NavMeshAgent>().speed);
	}

	[Fact]
	public void MusicSwitchesOffAndOn()
	{
		AudioSource music = GameObject.FindGameObjectWithTag("MainMusic").GetComponent<AudioSource>();
		Frames(1);
		Press("F12");
		Assert.False(music.isPlaying);
		Press("Mute Music");
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void CityStatisticsDrawPatternsByWeight()
	{
		Frames(1);
		CityStatistics statistics = GameObject.Find("CityStatistics").GetComponent<CityStatistics>();
		Assert.Equal(Enumerable.Range(0, 10), Enumerable.Range(0, 500).Select(i => statistics.GetRandomPattern()).Distinct().OrderBy(p => p));
		statistics.UpdateProbablilities(12, 50);
		Assert.All(statistics.PatternsProbability, weight => Assert.Equal(10, weight));
		statistics.UpdateProbablilities(3, 10);
		Assert.Equal(new[] { 5, 5, 10, 20 }, statistics.PatternsProbability.Take(4));
		Assert.InRange(Enumerable.Range(0, 1000).Count(i => statistics.GetRandomPattern() == 3), 150, 250);
	}

	[Fact]
	public void EndOfDayPromptOpensOnTheMainCameraAndCloses()
	{
		Frames(1);
		GameObject.Find("CityStatistics").GetComponent<CityStatistics>().EndOfDayPrompt();
		GameObject prompt = GameObject.Find("EndOfDayPrompt(Clone)");
		Assert.Equal(RenderMode.ScreenSpaceCamera, prompt.GetComponent<Canvas>().renderMode);
		Assert.Equal(Camera.main, prompt.GetComponent<Canvas>().worldCamera);
		prompt.GetComponent<EndOfDayPromptScript>().EndDay();
		Assert.Contains("end of day", Log.ToString());
		prompt.GetComponent<EndOfDayPromptScript>().Continue();
		Frames(1);
		Assert.Null(GameObject.Find("EndOfDayPrompt(Clone)"));
	}

	static FollowScript Follower()
	{
		var go = new GameObject("Follower");
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<Rigidbody>();
		return go.AddComponent<FollowScript>();
	}

	[Fact]
	public void FollowScriptFollowsItsTargetAndIsRemoved()
	{
		FollowScript follower = Follower();
		follower.target = GameObject.Find("PlayersHome");
		Frames(20);
		Assert.True(follower.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(-20 * 3.5f / 30, follower.transform.position.x, 3);
		Frames(10);
		Assert.False(follower.GetComponent<NavMeshAgent>().enabled);
		Assert.Equal(Vector3.zero, follower.transform.position);
		Frames(51);
		Assert.True(follower);
		Frames(1);
		Assert.False(follower);
	}

	[Fact]
	public void FollowScriptWithoutTargetStops()
	{
		FollowScript follower = Follower();
		follower.target = GameObject.Find("PlayersHome");
		Frames(5);
		follower.target = null;
		Vector3 stopped = follower.transform.position;
		Frames(5);
		Assert.Equal(stopped, follower.transform.position);
		Assert.False(follower.GetComponent<Rigidbody>().isKinematic);
	}

	[Fact]
	public void OldPolicemanPatrolsAndMarksTheCrowdHeSees()
	{
		Rules.InitialPolicemenCount = 0;
		var old = new GameObject("OldPoliceman");
		old.AddComponent<NavMeshAgent>().speed = 0;
		old.AddComponent<Rigidbody>();
		PolicemanOld policeman = old.AddComponent<PolicemanOld>();
		old.GetComponent<FollowScript>().enabled = false;
		old.GetComponent<FieldOfVision>().FOV = 90;
		old.GetComponent<FieldOfVision>().Distance = 4;
		old.transform.position = new Vector3(0, 0, -3);
		var member = new GameObject("Member") { tag = "Crowd" };
		member.AddComponent<SphereCollider>();
		CrowdMember crowd = member.AddComponent<CrowdMember>();
		member.transform.position = new Vector3(0, 0, -1);
		Frames(3);
		Assert.Equal(new[] { old }, crowd.SeenBy);
		Assert.Contains(Host.GizmoLines, l => l.from.Equals(member.transform.position) && l.to.Equals(old.transform.position));
		Assert.Equal(2, Host.GizmoLines.Count(l => l.from.Equals(old.transform.position) && l.color.Equals(Color.black) && (l.to - l.from).magnitude > 10));
		member.transform.position = new Vector3(0, 0, -5);
		Frames(2);
		Assert.Empty(crowd.SeenBy);

		old.GetComponent<NavMeshAgent>().speed = 3.5f;
		Waypoint first = policeman.CurrentWaypoint;
		Frames(50);
		Assert.Contains(policeman.CurrentWaypoint, first.Successors);
	}
}
