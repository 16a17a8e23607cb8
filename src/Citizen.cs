/*
 * Drives one crowd member from a source door to a target door on the navigation mesh and destroys
 * it on arrival. Setting Status to Walking makes the rigidbody non-kinematic, resumes the agent
 * and aims it at the target door; any other state makes the body kinematic and stops the agent.
 * Awake caches the agent and rigidbody and sets isAwake, so OnValidate, which Start also calls,
 * only replays the serialized values through the setters once those references exist.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Rigidbody))]
public class Citizen : MonoBehaviour
{
	public enum State { Entering, Walking, Exiting };

	[SerializeField]
	private State _status;
	public State Status
	{
		get
		{
			return _status;
		}
		set
        {
			_status = value;
			if (value == State.Walking) // normal walking
			{
				rigidBody.isKinematic = false;
				agent.Resume();
				SetDestination();
			}
            else // entering or exiting
			{
				rigidBody.isKinematic = true;
				agent.Stop();
			}
		}
	}

	private NavMeshAgent agent;
	private Rigidbody rigidBody;

	[SerializeField]
	private GameObject _sourceDoor;
	public GameObject SourceDoor
	{
		get
		{
			return _sourceDoor;
		}
		set
		{
			_sourceDoor = value;
		}
	}

	[SerializeField]
	private GameObject _targetDoor;
	public GameObject TargetDoor
	{
		get
		{
			return _targetDoor;
		}
		set
		{
			_targetDoor = value;
			if (agent != null && Status == State.Walking)
				SetDestination();
		}
	}

	[SerializeField]
	private int _index;
	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
			// Priority stays in 10..89 for non-negative indexes; for example, Index 85 gives 10 +
			// 85 % 80 = 15.
			if (agent != null)
				agent.avoidancePriority = 10 + (value % 80);
		}
	}

	private bool isAwake;

	private void OnValidate()
	{
		if (isAwake)
		{
			Index = _index;
			TargetDoor = _targetDoor;
			SourceDoor = _sourceDoor;
			Status = _status;
		}
	}

	private void SetDestination()
	{
		Vector3 position = TargetDoor.transform.position;
		// Height is zeroed so the destination lies on the ground plane.
		position.y = 0;
		agent.SetDestination(position);
	}

	private void Awake()
	{
		agent = GetComponent<NavMeshAgent>();
		rigidBody = GetComponent<Rigidbody>();
		isAwake = true;
	}
	private void Start()
	{
		OnValidate();
	}

	private void Update()
	{
		switch (Status)
		{
			case State.Entering:
			case State.Walking:
			case State.Exiting:
				// All three states share this arrival check: a finished path with under 0.33 units
				// left destroys the citizen.
				if (!agent.pathPending && agent.pathStatus == NavMeshPathStatus.PathComplete && agent.remainingDistance < 0.33f)
					DestroyObject(gameObject);
				break;
		}
	}

	/// <summary>
	/// Disabling the component also stops Update, so a halted citizen is not destroyed on arrival
	/// until Continue runs.
	/// </summary>
	public void Halt()
	{
		agent.Stop();
		enabled = false;
	}
	public void Continue()
	{
		enabled = true;
		agent.Resume();
	}
}
