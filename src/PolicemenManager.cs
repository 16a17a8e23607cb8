/*
 * Keeps the patrol circuits and releases policemen from this object's position. Awake sorts the
 * tagged waypoints into circuits by index, and Start copies the counts and wait from GameRules and
 * instantiates the first policemen. Each public Spawn method starts a coroutine that sends its
 * count of policemen to the waypoint nearest a position. They all seek one pattern, which for the
 * poster is the prefab's own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PolicemenManager : MonoBehaviour {

	public GameObject PolicemanPrefab;
	public int InitialPolicemenCount;
	public float SpawnWait;
	public int SpawnPatternChange;
	public int SpawnSpraying;
	public int SpawnPoster;

	private List<List<Waypoint>> Circuits;

	void Awake() {
		Circuits = new List<List<Waypoint>>();
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Waypoint")) {
			Waypoint waypoint = go.GetComponent<Waypoint>();
			// The list grows to fit the index, so a circuit-1 waypoint found first also creates an
			// empty circuit 0; within a circuit, order is the find order, not the route.
			while (Circuits.Count <= waypoint.CircuitIndex) {
				Circuits.Add(new List<Waypoint>());
			}
			Circuits[waypoint.CircuitIndex].Add(waypoint);
		}
	}

	void Start() {
		GameObject gr = GameObject.FindGameObjectWithTag("GameRules");
		if (gr == null) {
			Debug.LogWarning("PolicemenManager:Start(): cannot find the GameRules. Scene should contain object with tag: GameRules ");
		}
		GameRulesScript grs = gr.GetComponent<GameRulesScript>();
		if (grs == null) {
			Debug.LogWarning("PolicemenManager:Start(): cannot find the GameRulesScript.  Object with tag: GameRules should contain GameRulesScript.");
		}
		// These overwrite whatever the fields held before Start.
		InitialPolicemenCount = grs.InitialPolicemenCount;
		SpawnWait = grs.PolicemenSpawnWait;
		SpawnPatternChange = grs.PolicemenSpawnPatternChange;
		SpawnSpraying = grs.PolicemenSpawnSprayingSeen;
		SpawnPoster = grs.PolicemenSpawnPoster;

		for (int i = 0; i < InitialPolicemenCount; i++) {
			Instantiate(PolicemanPrefab, transform.position, Quaternion.identity);
		}
	}

	public int GetRandomCircuit() {
		// The upper bound is exclusive, so with two circuits the result is 0 or 1.
		return Random.Range(0, Circuits.Count);
	}

	public List<Waypoint> Circuit(int index) {
		return Circuits[index];
	}

	public void SpawnPolicemenChange(Vector3 position, int patternID) {
		StartCoroutine(SpawnPolicemen(SpawnPatternChange, position, patternID));
	}

	public void SpawnPolicemenSpraying(Vector3 position, int patternID) {
		StartCoroutine(SpawnPolicemen(SpawnSpraying, position, patternID));
	}

	public void SpawnPolicemenPoster(Vector3 position) {
		StartCoroutine(SpawnPolicemen(SpawnPoster, position, PolicemanPrefab.GetComponent<Policeman>().SeekingPattern));
	}

	// sends the policemen from the station, one every SpawnWait, to the waypoint nearest the position
	IEnumerator SpawnPolicemen(int count, Vector3 position, int patternID) {
		Debug.Log("PolicemenManager: sending " + count + " policemen seeking pattern " + patternID);
		Waypoint nearest = null;
		foreach (List<Waypoint> circuit in Circuits) {
			foreach (Waypoint waypoint in circuit) {
				// On a tie the waypoint found first stays; with no waypoints, nearest remains
				// null.
				if (nearest == null || (waypoint.transform.position - position).sqrMagnitude < (nearest.transform.position - position).sqrMagnitude) {
					nearest = waypoint;
				}
			}
		}
		for (int i = 0; i < count; i++) {
			GameObject go = Instantiate(PolicemanPrefab, transform.position, Quaternion.identity) as GameObject;
			Policeman policeman = go.GetComponent<Policeman>();
			policeman.CurrentWaypoint = nearest;
			policeman.SeekingPattern = patternID;
			// The first policeman leaves at once, then one per SpawnWait: with count 2 and a 1 s
			// wait, they leave at 0 s and 1 s.
			yield return new WaitForSeconds(SpawnWait);
		}
	}
}
