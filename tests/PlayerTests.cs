using UnityEngine;
using Xunit;

// Start-up, walk and run, change pattern, spray, go home
public class PlayerTests : City
{
	/// <summary>
	/// Frames(n) is taken as 1/30 s each, so 30 frames are one second of play.
	/// </summary>
	PlayerMovement Movement { get { return Player.GetComponent<PlayerMovement>(); } }
	int Pattern { get { return Player.GetComponent<Humanoid>().Pattern; } }

	[Fact]
	public void StartUpTakesTheGameRules()
	{
		Rules.PlayerInitialPatID = 3;
		Frames(1);
		Assert.Equal(8, Camera.main.orthographicSize);
		Assert.All(Rules.PatternSprites, sprite => Assert.NotNull(sprite));
		Assert.DoesNotContain("Error", Log.ToString());
		// These values are what the worked positions, stamina and delays in the other tests are
		// computed from.
		Assert.Equal((2f, 4f, 3f, 1f, 1f, 1.5f), (Movement.SpeedNotRun, Movement.SpeedRun, Movement.MaxStamina,
			Movement.SprayingDelay, Movement.ChangingDelay, Movement.EnterHomeDist));
		Assert.Equal(3, Pattern);
		Assert.Equal((1f, 1, 2, 1), (Manager.SpawnWait, Manager.SpawnPatternChange, Manager.SpawnSpraying, Manager.SpawnPoster));
		Assert.Equal(2, Policemen.Length);
		foreach (GameObject go in Policemen)
		{
			Policeman policeman = go.GetComponent<Policeman>();
			Assert.Contains(policeman.CurrentWaypoint, Manager.Circuit(policeman.WaypointCircuit));
		}
	}

	[Fact]
	public void WalksAndRunsWhileStaminaLasts()
	{
		SpriteRenderer bar = Movement.StaminaBar.GetComponent<SpriteRenderer>();
		Frames(30, "Horizontal=1");
		// 30 frames at walking speed 2 make x = 2.
		Assert.Equal(2, Player.transform.position.x, 3);
		Frames(10, "Run", "Horizontal=1");
		Assert.Equal(PlayerMovement.States.Running, Movement.CurrentState);
		// 2 + 9 frames × 4/30 = 3.2, so running starts one frame after Run is pressed.
		Assert.Equal(3.2f, Player.transform.position.x, 3);
		// 3 − 0.3 drains over the same nine running frames.
		Assert.Equal(2.7f, Movement.CurrentStamina, 3);
		Assert.True(bar.enabled);
		Frames(30);
		Assert.Equal(PlayerMovement.States.Walking, Movement.CurrentState);
		Assert.False(bar.enabled);
		// Stamina refills while walking.
		Assert.True(Movement.CurrentStamina > 2.7f);
	}

	[Fact]
	public void RunsOnlyAboveHalfStaminaAndUntilItRunsOut()
	{
		Frames(1);
		// MaxStamina is 3, so 1.4 is below half and 1.6 is above it.
		Movement.CurrentStamina = 1.4f;
		Frames(5, "Run");
		Assert.Equal(PlayerMovement.States.Walking, Movement.CurrentState);
		Frames(1);
		Movement.CurrentStamina = 1.6f;
		Frames(30, "Run");
		Assert.Equal(PlayerMovement.States.Running, Movement.CurrentState);
		// From 1.6, stamina runs out within 60 running frames.
		Frames(30, "Run");
		Assert.Equal(PlayerMovement.States.Walking, Movement.CurrentState);
	}

	[Fact]
	public void ChangesPatternAndSeeingPolicemenFollowIt()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(1);
		Policeman policeman = PlacePoliceman(new Vector3(0, 0, -3), Vector3.zero);
		Frames(10, "Change2");
		Assert.True(Movement.ChangingCloud.GetComponent<SpriteRenderer>().enabled);
		Frames(25, "Change2");
		// Change2 picks entry 1 of the used patterns after a hold longer than ChangingDelay.
		Assert.Equal(Canvas.UsedPatternsID[1], Pattern);
		Assert.False(Movement.ChangingCloud.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(Pattern, policeman.SeekingPattern);
		Assert.Equal("Pattern_1_200x200_circular", policeman.GetComponentInChildren<PatternBubbleScript>().GetComponent<SpriteRenderer>().sprite.name);
		// The policeman who saw the change plus SpawnPatternChange reinforcement.
		Assert.Equal(2, Policemen.Length);

		Canvas.selectedPatternID = 4;
		// A direct call applies the selected pattern at once, without the hold.
		Player.GetComponent<PlayerInteractions>().ChangePattern();
		Assert.Equal(4, Pattern);
	}

	[Fact]
	public void ReleasedEarlyTheChangeIsDropped()
	{
		// 20 frames is under the one-second ChangingDelay.
		Frames(20, "Change3");
		Frames(30);
		Assert.Equal(0, Pattern);
		Assert.Equal(PlayerMovement.States.Walking, Movement.CurrentState);
	}

	[Fact]
	public void SpraysAPosterOnce()
	{
		GameObject poster = GameObject.Find("Poster0");
		Frames(30, "Horizontal=1");
		Frames(40, "Spraying");
		Assert.True(poster.GetComponent<PosterScript>().Sprayed);
		Assert.Equal(Color.white, poster.GetComponent<SpriteRenderer>().color);
		// rPost is 9 before a spray, as the next test shows.
		Assert.Equal((10, 8), (Canvas.score, Canvas.rPost));
		// The button must be released before a second hold counts.
		Frames(1);
		Frames(40, "Spraying");
		Assert.Equal((10, 8), (Canvas.score, Canvas.rPost));
	}

	[Fact]
	public void NoSprayOutOfReachOrReleasedEarly()
	{
		Frames(40, "Spraying");
		Frames(30, "Horizontal=1");
		// Back in reach, but held under SprayingDelay.
		Frames(20, "Spraying");
		Frames(30);
		Assert.Equal((0, 9), (Canvas.score, Canvas.rPost));
		Assert.False(GameObject.Find("Poster0").GetComponent<PosterScript>().Sprayed);
	}

	[Fact]
	public void SeenSprayingThePosterIsReportedAndPoliceCome()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(30, "Horizontal=1");
		PlacePoliceman(new Vector3(2, 0, -3), new Vector3(2, 0, 0));
		Frames(40, "Spraying");
		Assert.True(GameObject.Find("Poster0").GetComponent<PosterScript>().Reported);
		Frames(30);
		// The watcher plus SpawnSpraying reinforcements.
		Assert.Equal(3, Policemen.Length);
	}

	[Fact]
	public void GoesHomeAfterAPoster()
	{
		Frames(30, "Horizontal=-1");
		// Near home with no poster sprayed yet, Spraying sprays instead of entering.
		Frames(5, "Spraying");
		Assert.Equal(PlayerMovement.States.Spraying, Movement.CurrentState);
		Frames(60, "Horizontal=1");
		Frames(40, "Spraying");
		Frames(60, "Horizontal=-1");
		Assert.False(Canvas.scorePanel.activeSelf);
		Frames(2, "Spraying");
		Assert.True(Canvas.scorePanel.activeSelf);
		Assert.Contains("10", Canvas.scorePanelText.text);
	}
}
