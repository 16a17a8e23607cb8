/*
 * Patrol node with a circuit index; it picks one successor at random, or null if it has none.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour {

	public int CircuitIndex;
	public Waypoint[] Successors;

	public Waypoint GetRandomSuccessor() {
		if (Successors == null || Successors.Length == 0) {
			return null;
		}
		return Successors[Random.Range(0, Successors.Length)];
	}
}
