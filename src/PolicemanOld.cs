/*
 * Walks a random waypoint circuit on a NavMeshAgent and records which crowd members it can see in
 * their SeenBy lists. Setting CurrentWaypoint does not move the agent here. OnValidate pushes it
 * to the agent, and Update calls it after picking each successor.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(FieldOfVision))]
[RequireComponent(typeof(FollowScript))]
public class PolicemanOld : MonoBehaviour {
    public int WaypointCircuit;
    public Waypoint CurrentWaypoint;
    NavMeshAgent agent;
    Rigidbody rigidBody;

    PolicemenManager Manager;
    
    void OnValidate()
    {
        if (agent != null)
        {
            if (CurrentWaypoint != null)
                agent.SetDestination(CurrentWaypoint.transform.position);
            else
                agent.Stop();
        }
    }
    

	// Use this for initialization
	void Start () {

        GameObject go = GameObject.Find("PolicemenManager");
        agent = GetComponent<NavMeshAgent>();
        if (go != null)
        {
            this.Manager = go.GetComponent<PolicemenManager>();
            WaypointCircuit = Manager.GetRandomCircuit();
            List<Waypoint> circuitRoute = Manager.Circuit(WaypointCircuit);
            CurrentWaypoint = circuitRoute[0];
        }
    }

    /// <summary>
    /// A crowd member counts as seen when it lies within 45° of forward (dot &gt; √2/2 ≈ 0.707 =
    /// cos 45°) and is the first thing the ray hits. Otherwise it is removed from SeenBy, and the
    /// Contains check keeps entries unique.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Crowd")
        {
            GameObject go = other.gameObject;
            CrowdMember member = go.GetComponent<CrowdMember>();
            if (member == null)
                return;

            Vector3 ray = transform.forward;
            Vector3 direction = go.transform.position - transform.position;
            direction = direction.normalized;

            if (Vector3.Dot(ray, direction) > Mathf.Sqrt(2) / 2)
            {
                RaycastHit hit;
               Physics.Raycast(transform.position, direction, out hit);
                if (hit.collider.gameObject == go)
                {
                    if (!member.SeenBy.Contains(this.gameObject))
                    {
                        member.SeenBy.Add(this.gameObject);
                    }
                }
                else
                {
                    member.SeenBy.Remove(this.gameObject);
                }

            }
            else
            {
                member.SeenBy.Remove(this.gameObject);
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Arrival within 0.1 units moves the officer on to a random successor of the current
        // waypoint.
        if (!agent.pathPending && agent.path.status == NavMeshPathStatus.PathComplete && agent.remainingDistance < 0.1 && CurrentWaypoint != null)
        {
            CurrentWaypoint = CurrentWaypoint.GetRandomSuccessor();
            OnValidate();
        }
    }

    /// <summary>
    /// Draws the edges of the 45° vision cone used in OnTriggerStay: forward ± right, scaled by 10,
    /// about 14.1 units long.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 forward = transform.forward;
        Vector3 right = transform.right;
        Gizmos.DrawLine(transform.position, transform.position + (forward + right) * 10);
        Gizmos.DrawLine(transform.position, transform.position + (forward - right) * 10);
    }
}
