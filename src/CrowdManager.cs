/*
 * Spawns citizens without end, one every SpawnWait seconds, with the wait read at Start from
 * GameRulesScript on the GameRules-tagged object. Each citizen appears just behind a random
 * CrowdGenerator door and gets a pattern from GetPatternBallanced, or -1 if no rules script is
 * found. It is then sent to another random door, preferably one in a different DoorGroup. The door
 * list is gathered once in Start.
 */
using UnityEngine;
using System.Collections;

public class CrowdManager : MonoBehaviour {

	public GameObject CitizenPrefab;
	public float SpawnWait;

	private GameObject[] CrowdGenerators;
	private int CitizenCount;

	void Awake()
	{
		CitizenCount = 0;
	}

	void Start () {
		GameObject gr = GameObject.FindGameObjectWithTag ("GameRules");
		if (gr == null) {
			Debug.LogWarning ("CrowdManager:Start(): cannot find the GameRules. Scene should contain object with tag: GameRules ");
		}
		GameRulesScript grs = gr.GetComponent<GameRulesScript> ();
		if (grs == null) {
			Debug.LogWarning ("CrowdManager:Start(): cannot find the GameRulesScript.  Object with tag: GameRules should contain GameRulesScript.");
		}
		SpawnWait = grs.CitizenSpawnWait;

		CrowdGenerators = GameObject.FindGameObjectsWithTag ("CrowdGenerator");

		StartCoroutine(CreateCrowd());
	}

	public IEnumerator CreateCrowd()
	{
		while (true)
		{
			yield return new WaitForSeconds(SpawnWait);
			var sourceDoor = CrowdGenerators[Random.Range(0, CrowdGenerators.Length)];
			// The spawn point sits half of 0.33 units behind the door, against its forward
			// direction.
			var crowdMember = Instantiate (CitizenPrefab, sourceDoor.transform.position - sourceDoor.transform.forward * 0.33f * 0.5f, Quaternion.identity) as GameObject;
			Citizen citizen = crowdMember.GetComponent<Citizen> ();
			//call GameRules randomizer
			int randPatternID = -1;
			GameObject gr = GameObject.FindGameObjectWithTag ("GameRules");
			GameRulesScript grs = gr.GetComponent<GameRulesScript> ();
			if (grs != null) {
				randPatternID = grs.GetPatternBallanced ();
			} else {
				Debug.LogError ("CrowdManager: CreateCrowd: could not find GameRulesScript.");
			}
			if (citizen != null) {
				crowdMember.GetComponent<Humanoid> ().Pattern = randPatternID;
				citizen.SourceDoor = sourceDoor;
				var targetDoor = CrowdGenerators[Random.Range(0, CrowdGenerators.Length)];
				// Up to ten rerolls look for a door in another group; if all ten fail, the last
				// pick is kept even when it shares the source group.
				for (int i = 0; i < 10 && targetDoor.GetComponent<DoorGroup>().Group == sourceDoor.GetComponent<DoorGroup>().Group; i++)
				{
					targetDoor = CrowdGenerators[Random.Range(0, CrowdGenerators.Length)];
					if (targetDoor == null) {
						Debug.LogError ("CreateCrowd: target door is null");
						break;
					}
				}
				// The target is set before Status, so switching to Walking steers the agent to
				// this door; Index then gives each citizen a rising avoidance priority.
				citizen.TargetDoor = targetDoor;
				citizen.Status = Citizen.State.Walking;
				citizen.Index = ++CitizenCount;
			}
		}
	}
}
