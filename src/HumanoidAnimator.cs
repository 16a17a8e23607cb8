/*
 * Drives a figure's sprite frames each LateUpdate from an animation set looked up by sprite ID. It
 * reads movement from the parent object, or from itself when there is no parent. PlayerMovement
 * velocity takes precedence over NavMeshAgent velocity, which takes precedence over Rigidbody
 * velocity, and the object's forward vector is used when none of them is moving. When the cardinal
 * direction or the selected named animation changes, it swaps animations and mirrors the sprite
 * when only the opposite side exists. Otherwise it advances frames at a rate tied to movement
 * speed or to SelectedAnimationSpeed.
 */
using UnityEngine;

public class HumanoidAnimator : MonoBehaviour {
    private enum Direction {
        None, West, East, North, South
    }
    /// <summary>
    /// Frame length for twelve frames per second; the accumulator in LateUpdate advances one frame
    /// each time it passes this.
    /// </summary>
    public const float FrameDuration = 1f / 12f;
    [SerializeField]
    private string _spriteID;

    public string SpriteID {
        get {
            return _spriteID;
        }
        set {
            _spriteID = value;
            // Resetting to None makes the next LateUpdate see a direction change and choose an
            // animation from the new data.
            AnimationData = AnimationHolder.instance.GetData(value);
            LastDirection = Direction.None;
        }
    }

    [SerializeField]
    private bool _faded;
    public bool Faded {
        get {
            return _faded;
        }

        set {
            _faded = value;
            // Grey tint when faded, white (no tint) otherwise; relies on Awake having fetched the
            // renderer.
            SpriteRenderer.color = (value? Color.grey : Color.white);
        }
    }

    private AnimationHolder.Data AnimationData;

    private SpriteRenderer SpriteRenderer;


    private void OnValidate() {
        // Runs only after Awake; Start calls it to apply the serialized sprite ID.
        if (isAwake)
            this.SpriteID = _spriteID;
    }

    private bool isAwake;

    private void Awake () {
        SpriteRenderer = this.GetOrAddComponent<SpriteRenderer>();
        isAwake = true;
    }

    GameObject sourceTransformObject;
    Rigidbody sourceRigidBody;
    NavMeshAgent sourceNavMeshAgent;
    PlayerMovement sourcePlayerMovement;

    private Direction LastDirection;
	// Use this for initialization
	void Start () {
        LastDirection = Direction.None;
	    OnValidate();

        // Caches whichever of Rigidbody, NavMeshAgent and PlayerMovement the source object has;
        // LateUpdate checks each one for null before use.
        if (transform.parent) {
            sourceTransformObject = transform.parent.gameObject;
        } else {
            sourceTransformObject = gameObject;
        }

        if (sourceTransformObject) {
            sourceRigidBody = sourceTransformObject.GetComponent<Rigidbody>();
        }

        if (sourceTransformObject) {
            sourceNavMeshAgent = sourceTransformObject.GetComponent<NavMeshAgent>();
        }

        if (sourceTransformObject) {
            sourcePlayerMovement = sourceTransformObject.GetComponent<PlayerMovement>();
        }
	}

    /// <summary>
    /// Expects a unit vector. 0.707 is about cos 45 degrees and x is tested first, so (0.8, 0, 0.6)
    /// is East, and a vector with both x and z inside ±0.707, such as straight up, is None.
    /// </summary>
    private Direction GetCardinalDirectionFromVector(Vector3 normalizedVector) {
        if (normalizedVector.x <= -0.707) {
            return Direction.West;
        }
        if (normalizedVector.x >= 0.707) {
            return Direction.East;
        }
        if (normalizedVector.z <= -0.707) {
            return Direction.South;
        }
        if (normalizedVector.z >= 0.707) {
            return Direction.North;
        }
        return Direction.None;
    }
    private bool IsHorizontallyFlipped;

    /// <summary>
    /// Mirrors by negating the local X scale and records the state so a later selection can undo
    /// it.
    /// </summary>
    private void FlipHorizontally() {
        IsHorizontallyFlipped = !IsHorizontallyFlipped;
        Vector3 flip = transform.localScale;
        flip.x *= -1;
        transform.localScale = flip;
    }

    //Time to hard code this.
    private string CurrentAnimationName;
    private Sprite[] CurrentAnimation;
    private Sprite CurrenStandingSprite;
    private int CurrentAnimationFrame;
    public string SelectedAnimation; // For non directional animations
    public float SelectedAnimationSpeed;

    private Vector3 lastPosition;
    private float timeAccumulator;
	// Update is called once per frame
    void LateUpdate () 
    {
        if (AnimationData == null)
        {
           return;
        }

        // Squared distance moved since the last frame; it is replaced below by a squared velocity
        // when a source reports one above 0.01, which is a speed above 0.1.
        float movementDelta = (transform.position - lastPosition).sqrMagnitude;
        lastPosition = transform.position;

        if (sourceTransformObject) 
        {
            Vector3 direction = sourceTransformObject.transform.forward;

            if (sourceRigidBody)
            {
                float velocity = sourceRigidBody.velocity.sqrMagnitude;
                if (velocity > 0.01)
                {
                    direction = sourceRigidBody.velocity.normalized;
                    movementDelta = velocity;
                }
            }

            // Checked after Rigidbody and before PlayerMovement, so the last source moving faster
            // than 0.1 decides both direction and speed.
            if (sourceNavMeshAgent)
            {
                float velocity = sourceNavMeshAgent.velocity.sqrMagnitude;
                if (velocity > 0.01)
                {
                    direction = sourceNavMeshAgent.velocity.normalized;
                    movementDelta = velocity;
                }
            }

            if (sourcePlayerMovement)
            {
                float velocity = sourcePlayerMovement.velocity.sqrMagnitude;
                if (velocity > 0.01)
                {
                    direction = sourcePlayerMovement.velocity.normalized;
                    movementDelta = velocity;
                }
            }


            Direction newDirection = GetCardinalDirectionFromVector(direction);

            // Reselects when the named animation changes, or when the walking direction changes
            // while the name stays the same.
            if ((SelectedAnimation == CurrentAnimationName && newDirection != LastDirection) || SelectedAnimation != CurrentAnimationName) 
            {
                bool shouldFlip = false;

                // Starting at true when currently mirrored makes unmirroring the default; each
                // toggle below then asks for the mirrored look instead.
                if (CurrentAnimation != null && IsHorizontallyFlipped) {
                    shouldFlip = true;
                }

                Sprite[] NewAnimation;
                Sprite NewStandingSprite;
                string newName = null;
                

                if (SelectedAnimation != null) {
                    if (!AnimationData.OtherAnimations.TryGetValue(SelectedAnimation, out NewAnimation) || NewAnimation == null || NewAnimation.Length == 0) {
                        return;
                    }

                    NewStandingSprite = NewAnimation[0];
                    newName = SelectedAnimation;
                    LastDirection = newDirection;
                    // Named animations are drawn facing one way and are mirrored when moving
                    // toward positive x.
                    if (direction.x > 0) {
                        shouldFlip = !shouldFlip;
                    }
                } else {
                    LastDirection = newDirection;

                    switch(newDirection) {
                        case Direction.North: {
                            NewAnimation = AnimationData.WalkingNorth;
                            NewStandingSprite = AnimationData.StationaryNorth;
                            break;
                        }
                        case Direction.South: {
                            NewAnimation = AnimationData.WalkingSouth;
                            NewStandingSprite = AnimationData.StationarySouth;
                            break;
                        }
                        case Direction.East: {
                            NewAnimation = AnimationData.WalkingEast;
                            NewStandingSprite = AnimationData.StationaryEast;
                            // With no east frames the west set is used mirrored; the West case
                            // does the reverse.
                            if (NewAnimation == null || NewAnimation.Length == 0) {
                                shouldFlip = !shouldFlip;
                                NewAnimation = AnimationData.WalkingWest;
                                NewStandingSprite = AnimationData.StationaryWest;
                            }
                        } break;
                        case Direction.West: {
                            NewAnimation = AnimationData.WalkingWest;
                            NewStandingSprite = AnimationData.StationaryWest;
                            if (NewAnimation == null || NewAnimation.Length == 0) {
                                shouldFlip = !shouldFlip;
                                NewAnimation = AnimationData.WalkingEast;
                                NewStandingSprite = AnimationData.StationaryEast;
                            }
                        } break;
                        // With no clear direction the current animation is dropped and the sprite
                        // unmirrored, and whatever sprite is showing stays.
                        default: {
                            CurrentAnimation = null;
                            CurrenStandingSprite = null;
                            if (shouldFlip) {
                                FlipHorizontally();
                            }
                            return;
                        }
                    }
                }


                if (shouldFlip) {
                    FlipHorizontally();
                }

                // An empty set stops here, before the name, frames and timer are replaced.
                if (NewAnimation == null || NewAnimation.Length == 0) {
                    NewAnimation = null;
                    return;
                }

                CurrentAnimationName = newName;
                SpriteRenderer.sprite = NewAnimation[0];
                CurrentAnimation = NewAnimation;
                CurrenStandingSprite = NewStandingSprite;
                CurrentAnimationFrame = 0;
                timeAccumulator = 0;
                // The first frame of the new animation shows for this frame, and advancing starts
                // on the next one.
                return;
            }
        }

        if (CurrentAnimation != null) 
        {
            // Named animations always run; walking ones run only while movementDelta is above
            // 0.01, and otherwise the standing sprite shows and the cycle resets.
            if (CurrentAnimationName != null || movementDelta > 0.01) {
                // Named: SelectedAnimationSpeed times frame count frames per second, so 6 frames
                // with a duration of 0.5 (speed 2) give 12 frames/s, one loop per 0.5 s. Walking:
                // 12 × speed × 80 / sprite pixel width frames per second, so speed 2 with an
                // 80-pixel-wide sprite gives 24 frames/s; without a velocity source the speed here
                // is distance per frame.
                timeAccumulator += Time.deltaTime * ((CurrentAnimationName != null) ?
                    (SelectedAnimationSpeed * CurrentAnimation.Length) * FrameDuration
                    :
                    (Mathf.Sqrt(movementDelta) * 0.8f) * 100 / CurrenStandingSprite.rect.width);
                // A loop, so a long frame advances several frames at once; the remainder stays in
                // the accumulator.
                while (timeAccumulator > FrameDuration) {
                    CurrentAnimationFrame = (CurrentAnimationFrame + 1) % CurrentAnimation.Length;
                    SpriteRenderer.sprite = CurrentAnimation[CurrentAnimationFrame];
                    timeAccumulator -= FrameDuration;
                }
            } else {
                SpriteRenderer.sprite = CurrenStandingSprite;
                timeAccumulator = 0;
                CurrentAnimationFrame = 0;
            }
        }
    }
}
