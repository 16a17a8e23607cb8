using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Internal daughter class providing the necessary building blocks for the creation and control of the observer field.
/// The three types of cones (left, right and distance) intersect to create a semicircular field of vision.
/// </summary>
public class FieldOfVision : MonoBehaviour
{
	/// <summary>
	/// Each trigger sets one bit. An object counts as inside the field only when all three bits of
	/// TARGET_MASK are set.
	/// </summary>
	private const int COLLIDER_COUNT = 3;
	private const int TARGET_MASK = 0b0111;
	private const int LEFT_MASK = 0b0001;
	private const int RIGHT_MASK = 0b0010;
	private const int RING_MASK = 0b0100;
	private const int SEEN_MASK = 1 << 24;

	public float FOV;

	public float Distance;

	private Dictionary<GameObject, int> PartiallySeen;
	private List<SeenGameObject> PossiblySeen;
	private int SeenCount;

	private FieldOfVisionDirectionCheck LeftCheck;
	private FieldOfVisionDirectionCheck RightCheck;
	private FieldOfVisionDistanceCheck RingCheck;

	private Comparer DistanceComparer;

	private int BuildingLayer;

	/// <summary>
	/// An object is interesting when Priority &gt; 0. Setting true lifts Priority to at least 1,
	/// and setting false zeroes it.
	/// </summary>
	public class Interestability
	{
		public Interestability() { IsInteresting = false; }
		public bool IsInteresting
		{
			get { return Priority > 0; }
			set
			{
				if (!value) Priority = 0;
				else if (Priority <= 0) Priority = 1;
			}
		}
		public int Priority { get; set; }
	}
	public class Finishability { public Finishability() { IsFinished = false; } public bool IsFinished { get; set; } }
	public event Event<GameObject, Interestability> ObjectInterestabilityGauged;
	public event Event<GameObject, Finishability> ObjectEnters;
	public event Event<GameObject> ObjectLeaves;

	/// <summary>
	/// event which ensures that the field of vision is between 10 and 90 degree.
	/// </summary>
	private void OnValidate()
	{
		// Clamps FOV to 10..90. The checks exist only after Start, hence the null test.
		if (FOV > 90) FOV = 90;
		else if (FOV < 10) FOV = 10;

		if (LeftCheck != null)
			SetVision(FOV, Distance);
	}

	public void UpdateInterestability(GameObject go)
	{
		// Clears every bit, so the object drops out until its triggers report it again.
		LeavesField(go, TARGET_MASK);
	}
	public void EntersField(GameObject go, int mask)
	{
		Interestability interest = new Interestability();
		ObjectInterestabilityGauged.Fire(go, interest);
		if (!interest.IsInteresting) return;

		int m, prev = 0;
		if (PartiallySeen.TryGetValue(go, out m))
		{
			prev = m;
			PartiallySeen[go] = (m |= mask);
		}
		else PartiallySeen[go] = m = mask;
		
		// Added only on the transition to the full mask, so an object appears in PossiblySeen at
		// most once.
		if (prev != TARGET_MASK && m == TARGET_MASK)
			PossiblySeen.Add(new SeenGameObject { Object = go, Priority = interest.Priority });
	}
	public void LeavesField(GameObject go, int mask)
	{
		int m;
		if (PartiallySeen.TryGetValue(go, out m))
		{
			int prev = m;
			if ((m &= ~mask) == 0) PartiallySeen.Remove(go);
			else PartiallySeen[go] = m;

			// Entries before SeenCount are the ones currently seen. Removing one shrinks that
			// prefix and keeps it contiguous, and ObjectLeaves fires only for those.
			if (prev == TARGET_MASK && m != TARGET_MASK)
			{
				int position;
				if (PossiblySeen.RemoveUnordered(new SeenGameObject { Object = go }, out position))
				{
					if (position < SeenCount)
					{
						if (--SeenCount < PossiblySeen.Count)
							PossiblySeen.Swap(position, SeenCount);

						ObjectLeaves.Fire(go);
					}
				}
			}
		}
	}

	/// <summary>
	/// Fuction that initializes the objects in the world.
	/// </summary>
	private void Awake()
	{
		DistanceComparer = new Comparer(this);
		BuildingLayer = 1 << LayerMask.NameToLayer("Buildings");

		PartiallySeen = new Dictionary<GameObject, int>();
		PossiblySeen = new List<SeenGameObject>();
		SeenCount = 0;
	}

	private void SetVision(float value, float distance)
	{
		// FOV 60 gives a left rotation of 60 and a right rotation of 30. All three checks share
		// one distance.
		LeftCheck.Rotation = 90 - value / 2;
		RightCheck.Rotation = value / 2;
		LeftCheck.Size = RightCheck.Size = RingCheck.Size = distance;
	}

	/// <summary>
	/// Function ensuring that the semicirle is created based on the field of vision and it's output if set properly to the watcher's posistion.
	/// </summary>
	private void Start()
	{
		FieldOfVisionDirectionCheck leftCheck = LeftCheck = new GameObject("LeftFieldOfViewTest").AddComponent<FieldOfVisionDirectionCheck>();
		FieldOfVisionDirectionCheck rightCheck = RightCheck = new GameObject("RightFieldOfViewTest").AddComponent<FieldOfVisionDirectionCheck>();
		FieldOfVisionDistanceCheck ringCheck = RingCheck = new GameObject("RingFieldOfViewTest").AddComponent<FieldOfVisionDistanceCheck>();

		leftCheck.Mask = LEFT_MASK;
		rightCheck.Mask = RIGHT_MASK;
		ringCheck.Mask = RING_MASK;

		leftCheck.transform.SetParent(transform, false);
		rightCheck.transform.SetParent(transform, false);
		ringCheck.transform.SetParent(transform, false);

		SetVision(FOV, Distance);
		leftCheck.enabled = rightCheck.enabled = ringCheck.enabled = true;
	}

	/// <summary>
	/// Function to detect if another object is within the field of view of the current object.
	/// </summary>
	private bool IsInView(GameObject go)
	{
		// The ray starts 0.5 above the observer. A building hit other than the target blocks the
		// view, and no hit at all counts as visible.
		Vector3 origin = new Vector3(0, 1/2.0f, 0);
		Vector3 dest = go.transform.position - transform.position;
		RaycastHit hit;
		if (Physics.Raycast(transform.position + origin, dest, out hit, dest.magnitude, BuildingLayer))
		{
			return hit.collider.gameObject == go;
		}
		return true;
	}

	/// <summary>
	/// Function to update the visibility of the possibly seen objects after each frame.
	/// </summary>
	private void LateUpdate()
	{
		if (PossiblySeen.Count > 0)
		{
			// First drops destroyed objects while keeping the seen prefix contiguous.
			int index = 0;
			while (index < PossiblySeen.Count)
			{
				SeenGameObject seen = PossiblySeen[index];
				if (!seen.Object)
				{
					PossiblySeen.RemoveAtUnordered(index);
					if (index < SeenCount)
					{
						if (--SeenCount < PossiblySeen.Count)
							PossiblySeen.Swap(index, SeenCount);
					}
				}
				else index++;
			}

			// start marks the end of the new seen region. cannot counts previously seen entries
			// that lost view, which are parked at the front.
			int start = SeenCount, cannot = 0;

			Interestability interest = new Interestability();
			for (int i = 0; i < PossiblySeen.Count; i++)
			{
				var go = PossiblySeen[i].Object;
				interest.IsInteresting = false;
				ObjectInterestabilityGauged.Fire(go, interest);
				PossiblySeen[i] = new SeenGameObject { Object = go, Priority = interest.Priority };
			}

			Finishability fin = new Finishability();
			// Both parts are sorted by priority, then distance, and walked together nearest-first.
			PossiblySeen.Sort(0, SeenCount, DistanceComparer);
			PossiblySeen.Sort(SeenCount, PossiblySeen.Count - SeenCount, DistanceComparer);
			int seenIndex = 0, unseenIndex = SeenCount, max = PossiblySeen.Count;
			while (seenIndex < SeenCount || unseenIndex < max)
			{
				// Once anything was seen, candidates left after the seen entries run out are not
				// tested this frame.
				if (seenIndex >= SeenCount && seenIndex > 0) break;

				if (seenIndex < SeenCount &&
					(unseenIndex >= max || DistanceComparer.Compare(PossiblySeen[seenIndex], PossiblySeen[unseenIndex]) <= 0))
				{
					var go = PossiblySeen[seenIndex].Object;
					if (!IsInView(go))
					{
						ObjectLeaves.Fire(go);
						PossiblySeen.Swap(seenIndex, cannot++);
					}

					seenIndex++;                // go to next seen object.
				}
				else
				{
					var go = PossiblySeen[unseenIndex].Object;
					if (IsInView(go))
					{
						ObjectEnters.Fire(go, fin);
						PossiblySeen.Swap(unseenIndex, start++);

						// A handler that sets IsFinished stops the walk, and the seen entries not
						// yet checked then leave below.
						if (fin.IsFinished) break;
					}

					unseenIndex++;              // go to next unseen object.
				}
			}

			for (; seenIndex < SeenCount; seenIndex++)
			{
				ObjectLeaves.Fire(PossiblySeen[seenIndex].Object);
				PossiblySeen.Swap(seenIndex, cannot++);
			}
			// Moves the lost entries behind the seen region. With 3 seen, 1 lost and 2 new, start
			// is 5 and SeenCount becomes 4.
			for (int i = cannot - 1; i >= 0; i--)
				PossiblySeen.Swap(i, --start);
			SeenCount = start;
		}
	}

	/// <summary>
	/// This disables the fiel of vision to the fixed value.
	/// </summary>
	public void Disable()
	{
		// Shrinks all three triggers to 0.0825 rather than removing them.
		SetVision(FOV, 0.0825f);
	}
	/// <summary>
	/// This enables the field of vision to the values that are provided by the user.
	/// </summary>
	public void Enable()
	{
		SetVision(FOV, Distance);
	}
	/// <summary>
	/// ability to reset the field of vision.
	/// </summary>
	public void ResetSeenCancelation()
	{
		// Entries stay as candidates, so the next LateUpdate can see them again.
		for (int i = 0; i < SeenCount; i++) ObjectLeaves.Fire(PossiblySeen[i].Object);
		SeenCount = 0;
	}

	/// <summary>
	/// Calculates the vector based on the angle which is provided to caculate field of view.
	/// </summary>
	private Vector3 Direction(float angle, float y)
	{
		// The angle is in radians, measured from forward toward right.
		return transform.forward * Mathf.Cos(angle) + transform.right * Mathf.Sin(angle) + transform.up * y;
	}

	/// <summary>
	/// During the development of the field of vision control scripts. It is helpful to draw the field of vision.
	/// It is the semi-circular area which is enlarged and shown in the worlds.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (PossiblySeen != null)
			for (int i = 0; i < PossiblySeen.Count; i++)
			{
				Gizmos.color = (i < SeenCount) ?
					(Color.white) :
					(Color.grey);
				Gizmos.DrawLine(transform.position, PossiblySeen[i].Object.transform.position);
			}

		Gizmos.color = Color.black;
		float alpha = Mathf.Deg2Rad * FOV / 2;
		float y = 0.0001f;
		Gizmos.DrawLine(transform.position, transform.position + Distance * Direction(alpha, y));
		Gizmos.DrawLine(transform.position, transform.position + Distance * Direction(-alpha, y));

		float a = -alpha;
		// Draws the arc in 5 degree steps aligned to multiples of 5. FOV 50 starts at -25 degrees.
		float b = Mathf.Ceil(-alpha * Mathf.Rad2Deg / 5) * 5 * Mathf.Deg2Rad;
		float increment = 5 * Mathf.Deg2Rad;
		while (b < alpha)
		{
			Gizmos.DrawLine(transform.position + Distance * Direction(a, y), transform.position + Distance * Direction(b, y));
			a = b;
			b += increment;
		}
		Gizmos.DrawLine(transform.position + Distance * Direction(a, y), transform.position + Distance * Direction(alpha, y));
	}

	/// <summary>
	/// Equality and hash use only Object, so removal ignores Priority.
	/// </summary>
	private struct SeenGameObject : IEquatable<SeenGameObject>
	{
		public int Priority;
		public GameObject Object;

		public override int GetHashCode()
		{
			return Object.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			SeenGameObject? seen = (obj as SeenGameObject?);
			if (seen != null) return Equals(seen.Value);
			return false;
		}
		public bool Equals(SeenGameObject other)
		{
			return Object == other.Object;
		}
	}
	private class Comparer : IComparer<SeenGameObject>
	{
		FieldOfVision Owner;

		public Comparer(FieldOfVision f) { Owner = f; }

		public int Compare(SeenGameObject x, SeenGameObject y)
		{
			// Higher Priority comes first, then the nearer object. Equal distances return 0.
			int result = y.Priority.CompareTo(x.Priority);
			if (result != 0) return result;

			var origin = Owner.transform.position;
			return Math.Sign((origin - x.Object.transform.position).sqrMagnitude - (origin - y.Object.transform.position).sqrMagnitude);
		}
	}
}

/// <summary>
/// This ensures that the field of vision is located under the detector layer.
/// The position is also set to the mid of the collider present and updated based on the scale.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class FieldOfVisionDirectionCheck : MonoBehaviour
{
	private BoxCollider Collider;
	private FieldOfVision Owner;

	private float _rotation;

	public float Rotation
	{
		get { return _rotation; }
		set
		{
			if (Owner != null)
				transform.RotateAround(transform.parent.position, Vector3.up, value - _rotation);
			_rotation = value;
		}
	}

	private float _size = 3;

	public int Mask;

	public float Size
	{
		get { return _size; }
		set
		{
			// Puts one box corner at the parent origin, then reapplies the whole rotation.
			transform.localPosition = new Vector3(-value / 2, 0, value / 2);
			transform.localScale = new Vector3(value, 1, value);
			transform.localRotation = Quaternion.identity;
			if (Owner != null)
				transform.RotateAround(transform.parent.position, Vector3.up, _rotation);
			_size = value;
		}
	}
	/// <summary>
	/// This function does minor alterations to the  position attributes for the current object.
	/// </summary>
	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Detectors");
		Collider = GetComponent<BoxCollider>();
		Collider.isTrigger = true;
		transform.localPosition = new Vector3(-_size / 2, 0, _size / 2);
		transform.localScale = new Vector3(_size, 1, _size);
	}

	/// <summary>
	/// This function ensures that the current object is within the field of view.
	/// </summary>
	private void Start()
	{
		// Owner is null until now, so rotations set earlier are applied here once.
		Owner = GetComponentInParent<FieldOfVision>();
		transform.RotateAround(transform.parent.position, Vector3.up, _rotation);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (Owner) Owner.EntersField(other.gameObject, Mask);
	}

	private void OnTriggerExit(Collider other)
	{
		if (Owner) Owner.LeavesField(other.gameObject, Mask);
	}
}

/// <summary>
/// Used to access the observer distance collider (the outer ring of the semi-circle)
/// that is a child of the observer object.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class FieldOfVisionDistanceCheck : MonoBehaviour
{
	private SphereCollider Collider;
	private FieldOfVision Owner;

	public int Mask;

	private float _size = 3;
	/// <summary>
	/// This fuction is defined so as to change the size based on the distance formula during the creation of the field of view.
	/// </summary>
	public float Size
	{
		get { return _size; }
		set
		{
			// The factor 2 is there because a sphere collider's default radius is 0.5, so the
			// radius matches value.
			transform.localScale = new Vector3(2 * value, 0, 2 * value);
			_size = value;
		}
	}
	/// <summary>
	/// This fuctions creates the ring of the semi-circle which is the field of vision and makes set the trigger properties.
	/// </summary>
	private void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Detectors");
		Collider = GetComponent<SphereCollider>();
		Collider.isTrigger = true;
	}
	/// <summary>
	/// During the creation of the current game object the component parent is taken so as to make the new game object as its child.
	/// Also, during the creation of the child the current size is preserved so as to get the proper distance as well.
	/// </summary>
	private void Start()
	{
		Owner = GetComponentInParent<FieldOfVision>();
		// Reapplies the stored size to the scale.
		Size = Size;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (Owner) Owner.EntersField(other.gameObject, Mask);
	}

	private void OnTriggerExit(Collider other)
	{
		if (Owner) Owner.LeavesField(other.gameObject, Mask);
	}
}
