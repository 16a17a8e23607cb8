using System.Linq;
using UnityEngine;
using Xunit;

// Crowd and sprites
public class CrowdTests : City
{
	static GameObject[] Citizens { get { return GameObject.FindGameObjectsWithTag("Crowd"); } }

	[Fact]
	public void CitizensComeOutOfADoorAndAreGoneAtAnother()
	{
		Rules.InitialPolicemenCount = 0;
		Frames(89);
		Assert.Empty(Citizens);
		Frames(2);
		Citizen citizen = Citizens.Single().GetComponent<Citizen>();
		Assert.True((citizen.transform.position - citizen.SourceDoor.transform.position).magnitude < 0.2f);
		Assert.NotEqual(citizen.SourceDoor.GetComponent<DoorGroup>().Group, citizen.TargetDoor.GetComponent<DoorGroup>().Group);
		Assert.InRange(citizen.GetComponent<Humanoid>().Pattern, 0, 5);
		Assert.Equal((1, 11), (citizen.Index, citizen.GetComponent<NavMeshAgent>().avoidancePriority));
		Vector3 start = citizen.transform.position;
		Frames(30);
		Assert.Equal(1.5f, (citizen.transform.position - start).magnitude, 2);
		citizen.transform.position = citizen.TargetDoor.transform.position + new Vector3(0, 0, 0.4f);
		Frames(10);
		Assert.False(citizen);
	}

	[Fact]
	public void PatternsAreBalancedOverTheAllowedOnes()
	{
		Rules.UsedPatterns = new bool[10];
		Rules.UsedPatterns[2] = Rules.UsedPatterns[7] = true;
		int[] drawn = Enumerable.Range(0, 100).Select(i => Rules.GetPatternBallanced()).Distinct().OrderBy(p => p).ToArray();
		Assert.Equal(new[] { 2, 7 }, drawn);
		Rules.UsedPatterns = new bool[10];
		Assert.Equal(-1, Rules.GetPatternBallanced());
		Assert.Contains("Error: GameRules: No Pattern is allowed.", Log.ToString());
	}

	[Fact]
	public void SpriteIdsFollowTypeHatAndPattern()
	{
		Frames(91);
		Humanoid citizen = Citizens.Single().GetComponent<Humanoid>();
		HumanoidAnimator animator = citizen.Animator;
		Assert.Matches("^citizen-[1-6]_p" + citizen.Pattern + "$", animator.SpriteID);
		citizen.HasHat = false;
		Assert.Matches("^citizen-hatless-[1-6]_p" + citizen.Pattern + "$", animator.SpriteID);
		Player.GetComponent<Humanoid>().Pattern = 4;
		Assert.Equal("player_p4", Player.GetComponent<Humanoid>().Animator.SpriteID);
		Assert.Equal("policeman", Policemen[0].GetComponent<Humanoid>().Animator.SpriteID);
	}

	[Fact]
	public void AnimatorWalksTheFramesOfTheDirectionAndStands()
	{
		HumanoidAnimator animator = Player.GetComponent<Humanoid>().Animator;
		SpriteRenderer sprite = animator.GetComponent<SpriteRenderer>();
		Frames(2, "Horizontal=-1");
		Frames(20, "Horizontal=-1");
		Assert.Matches("^walk_[4-7]$", sprite.sprite.name);
		string frame = sprite.sprite.name;
		Frames(3, "Horizontal=-1");
		Assert.NotEqual(frame, sprite.sprite.name);
		Frames(3);
		Assert.Equal("walk_4", sprite.sprite.name);
		Assert.True(animator.transform.localScale.x > 0);
		Frames(10, "Horizontal=1");
		Assert.Matches("^walk_[4-7]$", sprite.sprite.name);
		Assert.True(animator.transform.localScale.x < 0);
		Frames(10, "Vertical=1");
		Assert.Matches("^walk_(8|9|10|11)$", sprite.sprite.name);
		Assert.True(animator.transform.localScale.x > 0);
		animator.Faded = true;
		Assert.Equal(Color.grey, sprite.color);
	}

	[Fact]
	public void NamedAnimationPlaysForItsTime()
	{
		Frames(1);
		Humanoid policeman = Policemen[0].GetComponent<Humanoid>();
		SpriteRenderer sprite = policeman.Animator.GetComponent<SpriteRenderer>();
		policeman.PlayAnimation("hatoff", 1);
		Frames(1);
		Assert.Equal("hatoff_0", sprite.sprite.name);
		Frames(20);
		Assert.StartsWith("hatoff_", sprite.sprite.name);
		Assert.NotEqual("hatoff_0", sprite.sprite.name);
		Frames(12);
		Assert.StartsWith("walk_", sprite.sprite.name);
		// standing and turned away from where he last walked, the animation still runs on
		policeman.GetComponent<NavMeshAgent>().Stop();
		policeman.transform.rotation = Quaternion.LookRotation(-policeman.transform.forward);
		policeman.PlayAnimation("hatoff", 1);
		Frames(21);
		Assert.StartsWith("hatoff_", sprite.sprite.name);
		Assert.NotEqual("hatoff_0", sprite.sprite.name);
	}

	[Fact]
	public void MissingSpritesAreLoggedAndLeftAlone()
	{
		Frames(1);
		HumanoidAnimator animator = Player.GetComponent<Humanoid>().Animator;
		Sprite before = animator.GetComponent<SpriteRenderer>().sprite;
		animator.SpriteID = "nobody";
		Frames(5, "Horizontal=1");
		Assert.Equal(before, animator.GetComponent<SpriteRenderer>().sprite);
		Assert.Contains("Error: AnimationHolder:GetData: unable to load sprites. Name: nobody ;", Log.ToString());
		Policemen[0].GetComponentInChildren<PatternBubbleScript>().ChangeSprite(12);
		Assert.Contains("Error: PatternBubbleScript:ChangeSprite: unable to load sprite. Name: Pattern_12_200x200_circular ;", Log.ToString());
	}

	[Fact]
	public void SpritesFaceTheCamera()
	{
		Frames(30, "Horizontal=1");
		Vector3 facing = Player.GetComponent<Humanoid>().Animator.transform.forward;
		Assert.True((Camera.main.transform.forward - facing).magnitude < 1e-4f);
	}
}
