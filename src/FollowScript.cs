/*
 * Sends a NavMeshAgent toward a target object. On arrival it disables the agent, snaps to its
 * parent's origin and destroys itself 60 frames later. With no target, the rigidbody is
 * non-kinematic with frozen rotation; OnValidate copies the inspector field Target into the target
 * property, which redirects the agent.
 */
using UnityEngine;

public class FollowScript : MonoBehaviour {

	Rigidbody rigidBody;
	NavMeshAgent agent;

	GameObject _target;
	public GameObject target
	{
		set
		{
			_target = value;
			UpdateAgentTarget();
		}
		get
		{
			return _target;
		}
	}
	public GameObject Target;

	int toBeDestroyed;

	void OnValidate()
	{
		target = Target;
	}

	void UpdateAgentTarget()
	{
		if (agent != null)
		{
			if (_target != null)
				agent.destination = _target.transform.position;
			else
				agent.Stop();
		}
	}

	void Start()
	{
		rigidBody = GetComponent<Rigidbody>();
		agent = GetComponent<NavMeshAgent>();
		UpdateAgentTarget();
	}
	void Update () 
	{
		if (toBeDestroyed > 0)
		{
			if (--toBeDestroyed == 0)
				DestroyObject(gameObject);
			return;
		}

		if (target == null)
		{
			rigidBody.isKinematic = false;
			rigidBody.freezeRotation = true;
		}
		else
		{
			rigidBody.isKinematic = true;
			rigidBody.freezeRotation = false;
			if (!agent.pathPending && agent.path.status == NavMeshPathStatus.PathComplete && agent.remainingDistance < 0.1)
			{
				// A countdown in frames; while it runs, Update returns early.
				toBeDestroyed = 60;
				agent.enabled = false;
				rigidBody.transform.localPosition = Vector3.zero;
			}
		}
	}
}
