/*
 * Runs a police officer who patrols a waypoint circuit on a NavMeshAgent, reacts to what its
 * FieldOfVision reports, chases and frisks humanoids, and draws a line of sight to its target. The
 * vision event handlers set and clear the following and seenPlayer references. Update reads them
 * every frame to steer the agent, and on arrival it either frisks the target, looks around after a
 * search, or picks the next waypoint. The LookingOut and Frisking states are held by coroutines,
 * and Update does nothing while they run. Setting CurrentWaypoint also sets the agent's
 * destination, so the agent must be cached in Awake before any waypoint is assigned.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Policeman : MonoBehaviour
{
    #region Definitions

    /// <summary>
    /// Update only branches on LookingOut, Frisking and Search; the other values are only stored.
    /// </summary>
    public enum State
    {
        Entering,
        Patrol,
        Alert,
        Pursuit,
        Frisking,
        Search,
        LookingOut,
        Exiting,
    };

    #endregion
    #region Parameters

    /// <summary>
    /// Full length of a frisk in seconds: the hat comes off at the halfway point and the officer
    /// moves on at the end.
    /// </summary>
    public float FriskingDelay;

    [SerializeField]
    int _seekingPattern;

    #endregion
    #region Properties

    [SerializeField]
    State _status;

    PolicemenManager Manager;

    [SerializeField]
    Waypoint _currentWaypoint;

    [SerializeField]
    int _waypointCircuit;

    #endregion
    #region Component Variables
    FieldOfVision vision;
    NavMeshAgent agent;
    Rigidbody RigidBody;
    LineRenderer lineVisionRenderer;

    #endregion
    #region Private Variables

    bool isAwake = false;
    Humanoid seenPlayer;
    Humanoid following;
    Coroutine TurnLeftCoroutine;

    #endregion
    #region Properties

    // pattern the policeman is looking for, shown in the bubble above him
    public int SeekingPattern
    {
        get { return _seekingPattern; }
        set
        {
            _seekingPattern = value;
            // Needs a PatternBubbleScript on a child object; every assignment through the property
            // redraws the bubble.
            GetComponentInChildren<PatternBubbleScript>().ChangeSprite(value);
        }
    }

    /// <summary>
    /// Lets other code point this officer at a new pattern id, updating the bubble through the
    /// SeekingPattern setter.
    /// </summary>
    public void SeeingPlayerChangingPattern(int patternID)
    {
        SeekingPattern = patternID;
    }

    public State Status
    {
        get { return _status; }
        set { _status = value; }
    }

    // waypoint that the policeman is heading to, when he wanders around
    public Waypoint CurrentWaypoint
    {
        get { return _currentWaypoint; }
        set
        {
            _currentWaypoint = value;
            if(value != null)
            {
                WaypointCircuit = value.CircuitIndex;
                var location = value.transform.position;
                // The destination is flattened to y = 0, so the agent heads for ground level
                // whatever the waypoint's height.
                location.y = 0;
                agent.SetDestination(location);
            }
            else
            {
                // A circuit of -1 means no route, and Start checks for it to choose a random
                // circuit.
                WaypointCircuit = -1;
                agent.Stop();
            }
        }
    }

    // Circuit, where the policemen are routing
    public int WaypointCircuit
    {
        get { return _waypointCircuit; }
        set { _waypointCircuit = value; }
    }

    #endregion

    #region Inspector Event Handllers
    public void OnValidate()
    {
        // Unity can call OnValidate before Awake has cached the agent, so the setters are only
        // re-run once isAwake is true.
        if(isAwake)
        {
            // Assigning the field back through its property re-runs the setter, which pushes an
            // inspector edit on to the agent.
            CurrentWaypoint = _currentWaypoint;
            WaypointCircuit = _waypointCircuit;
            Status = _status;
        }
    }
    #endregion
    #region Event Handlers 

    // Awake is called when the script instance is been loaded.
    void Awake()
    {
        // cache variables for further need
        agent = GetComponent<NavMeshAgent>();
        vision = GetComponent<FieldOfVision>();
        RigidBody = GetComponent<Rigidbody>();
        lineVisionRenderer = GetComponent<LineRenderer>();

        // Each officer gets its own material instance, so the colour set in LateUpdate doesn't
        // spread to other officers.
        Material lineMaterial = new Material(Shader.Find("Unlit/Color"));
        lineVisionRenderer.material = lineMaterial;
        lineVisionRenderer.SetPosition(0, transform.position);

        seenPlayer = null;
        isAwake = true;
    }

    // called when the object becomes enabled and active.
    void OnEnable()
    {
        // subscribe to vision
        vision.ObjectInterestabilityGauged += Vision_ObjectInterestabilityGauged;
        vision.ObjectEnters += Vision_ObjectEnters;
        vision.ObjectLeaves += Vision_ObjectLeaves;

        GameObject go = GameObject.Find("PolicemenManager");
        // Without a manager there is no circuit to patrol, so the officer disables itself, which
        // also stops Update.
        if(go != null)
        {
            Manager = go.GetComponent<PolicemenManager>();
            WaypointCircuit = Manager.GetRandomCircuit();
            List<Waypoint> circuitRoute = Manager.Circuit(WaypointCircuit);
            // Patrol starts at the first waypoint of a random circuit, so that circuit must hold
            // at least one waypoint.
            CurrentWaypoint = circuitRoute[0];
            Status = State.Patrol;
        }
        else
        {
            enabled = false;
        }
    }

    // called when the object becomes disabled or inactive.
    private void OnDisable()
    {
        // unsubscribe from vision
        vision.ObjectInterestabilityGauged -= Vision_ObjectInterestabilityGauged;
        vision.ObjectEnters -= Vision_ObjectEnters;
        vision.ObjectLeaves -= Vision_ObjectLeaves;
    }

    void Vision_ObjectEnters(GameObject go, FieldOfVision.Finishability f)
    {
        if (go.tag == "Poster")
        {
            PosterScript poster = go.GetComponent<PosterScript>();
            // A poster is reported only once: Reported is set after more police are spawned at
            // this officer's position.
            if (poster != null && poster.Sprayed && !poster.Reported)
            {
                if (Manager == null)
                    Debug.Log("Policeman: Vision_ObjectEneters:I didnt find police manager.");
                Manager.SpawnPolicemenPoster(transform.position);
                poster.Reported = true;
            }
            // Posters return early, so they are never treated as humanoids below.
            return;
        }

        Humanoid h = go.GetComponent<Humanoid>();
        PlayerMovement p = go.GetComponent<PlayerMovement>();
        if (h != null)
        {
            // && binds tighter than ||, so this is either a hat whose pattern matches, or the
            // player caught spraying or changing.
            if (h.HasHat && h.Pattern == SeekingPattern ||
                p != null &&
                (p.CurrentState == PlayerMovement.States.Changing1 ||
                 p.CurrentState == PlayerMovement.States.Changing2 ||
                 p.CurrentState == PlayerMovement.States.Changing3 ||
                 p.CurrentState == PlayerMovement.States.Changing4 ||
                 p.CurrentState == PlayerMovement.States.Changing5 ||
                 p.CurrentState == PlayerMovement.States.Spraying))
            {
                // Only the player sets off this officer's sound; citizens are chased in silence.
                if (go.tag == "Player")
                {
                    AudioSource audioSource = GetComponent<AudioSource>();
                    if (audioSource == null)
                        Debug.LogError("Policeman::Vision_ObjectEnters: didnt find Audio Source.");
                    audioSource.Play();
                }
                Follow(h);
                f.IsFinished = true;
            }
        }

        // The player is tracked whether or not a chase began. seenPlayer drives the thin black
        // sight line, and the count added here is taken back in Vision_ObjectLeaves.
        if (go.tag == "Player")
        {
            seenPlayer = h;
            PlayerInteractions interactions = go.GetComponent<PlayerInteractions>();
            if (interactions == null)
                Debug.LogError("Policeman::Vision_ObjectEnters: didnt find the players interactions.");
            interactions.PolicemenSeeingHim.Add(this);
            interactions.SeenByPolicemen++;
        }
    }

    void Vision_ObjectLeaves(GameObject go)
    {
        Humanoid h = go.GetComponent<Humanoid>();
        if (h == null)
            return;

        // Losing sight of the target ends the chase and sends the officer to the spot where it
        // left view, in the Search state; Update then starts the look-around on arrival.
        if (h == following)
        {
            following = null;
            // Re-applying the waypoint keeps WaypointCircuit set, and the next line replaces the
            // agent's destination with the last-seen position.
            CurrentWaypoint = this._currentWaypoint;
            agent.SetDestination(go.transform.position);
            Status = State.Search;
        }

        if (go.tag == "Player")
        {
            if (seenPlayer == h)
                seenPlayer = null;
            PlayerInteractions interactions = go.GetComponent<PlayerInteractions>();
            if (interactions == null)
                Debug.LogError("Policeman::Vision_ObjectLeave: didnt find the players interactions.");
            interactions.PolicemenSeeingHim.Remove(this);
            interactions.SeenByPolicemen--;
        }
    }

    /// <summary>
    /// Tells FieldOfVision which objects matter: the player (priority 2 while spraying or
    /// changing), the player's home, hat-wearing non-police humanoids, and sprayed posters not yet
    /// reported.
    /// </summary>
    void Vision_ObjectInterestabilityGauged(GameObject go, FieldOfVision.Interestability interestability)
    {
        if (go.tag == "Player")
        {
            interestability.IsInteresting = true;
            PlayerMovement p = go.GetComponent<PlayerMovement>();
            if(p)
            {
                if(p.CurrentState == PlayerMovement.States.Changing1 ||
                   p.CurrentState == PlayerMovement.States.Changing2 ||
                   p.CurrentState == PlayerMovement.States.Changing3 ||
                   p.CurrentState == PlayerMovement.States.Changing4 ||
                   p.CurrentState == PlayerMovement.States.Changing5 ||
                   p.CurrentState == PlayerMovement.States.Spraying)
                {
                    interestability.Priority = 2;
                }
            }
            return;
        }

        if(go.tag == "PlayersHome")
        {
            interestability.IsInteresting = true;
            return;
        }

        Humanoid h = go.GetComponent<Humanoid>();
        if(h != null && h.Type != Humanoid.Types.Policeman && h.HasHat)
        {
            interestability.IsInteresting = true;
            return;
        }

        if (go.tag == "Poster")
        {
            PosterScript p = go.GetComponent<PosterScript>();
            if (p != null && !p.Reported && p.Sprayed)
            {
                interestability.IsInteresting = true;
                return;
            }
        }
    }

    // start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
    void Start()
    {
        // Start runs after Awake and OnEnable, so isAwake is set and the serialized values reach
        // the agent.
        OnValidate();

        if (WaypointCircuit < 0)
            WaypointCircuit = Manager.GetRandomCircuit();
        
        if(CurrentWaypoint == null)
        {
            CurrentWaypoint = Manager.Circuit(WaypointCircuit)[0];
        }
    }

    /// <summary>
    /// The coroutine that turns the policeman back and forth for 3 seconds after
    /// reaching the destination
    /// </summary>
    /// <returns>The coroutine</returns>
    IEnumerator TurnLeftCoroutineStart()
    {
        // Sweeps about +90° over 1 s, then about −180° over 2 s, ending roughly 90° from the
        // starting heading. Each step scales by Time.deltaTime, so the angles are close but not
        // exact.
        this.Status = State.LookingOut;

        // stop him from moving
        RigidBody.isKinematic = true;
        agent.Stop();

        // start looking at specific area
        float beginTime = Time.time;
        while(beginTime + 1 > Time.time )
        {
            transform.Rotate(Vector3.up, + Time.deltaTime * 90);
            yield return null;
        }

        float middleTime = Time.time;
        while(middleTime + 2 > Time.time)
        {
            transform.Rotate(Vector3.up, - Time.deltaTime * 90);
            yield return null;
        }

        // then release him
        RigidBody.isKinematic = false;
        // The agent picks up the destination it held before the sweep, which Update set to the
        // next waypoint.
        agent.Resume();
        this.Status = State.Patrol;
    }

    /// <summary>
    /// The act of frisking the humanoid
    /// </summary>
    IEnumerator FriskingCoroutineStart(Humanoid humanoid)
    {
        // The target is halted and vision is switched off, so no enter or leave events fire during
        // the frisk. Citizens are resumed at the end; the player stays halted and gets the end
        // screen.
        this.Status = State.Frisking;
        PlayerMovement playerMovement = humanoid.GetComponent<PlayerMovement>();
        Citizen citizen = humanoid.GetComponent<Citizen>();
        if (playerMovement)
            playerMovement.Halt();
        if (citizen)
            citizen.Halt();

        // Clearing following here keeps Update from calling Frisk again on the same target.
        following = null;
        vision.Disable();
        agent.Stop();
        RigidBody.isKinematic = true;

        GetComponent<Humanoid>().PlayAnimation("hatoff", FriskingDelay);

        yield return new WaitForSeconds(FriskingDelay * 0.5f);

        humanoid.HasHat = false;
        if (playerMovement)
            GameObject.FindGameObjectWithTag("MainMenu").GetComponent<canvasController>().theEndScreen();

        yield return new WaitForSeconds(FriskingDelay * 0.5f);

        agent.Resume();
        RigidBody.isKinematic = true;
        // HasHat has just changed, so the target is gauged again before vision comes back on.
        vision.UpdateInterestability(humanoid.gameObject);
        vision.Enable();
        if (citizen)
            citizen.Continue();

        this.Status = State.Patrol;
    }

    /// <summary>
    /// Setups frisking coroutine
    /// </summary>
    void Frisk(Humanoid humanoid)
    {
        StartCoroutine(FriskingCoroutineStart(humanoid));
    }

    void Follow(Humanoid h)
    {
        // A chase cancels any look-around; the sweep leaves the body kinematic and the agent
        // stopped, so both are undone here.
        if (TurnLeftCoroutine != null) { StopCoroutine(TurnLeftCoroutine); }
        RigidBody.isKinematic = false;
        agent.Resume();
        SeekingPattern = h.Pattern;
        following = h;
        Status = State.Pursuit;
    }

    void Turn()
    {
        TurnLeftCoroutine = StartCoroutine(TurnLeftCoroutineStart());
    }

    // update is called every frame, if the script is enabled.
    void Update()
    {
        
        // The running coroutine owns the officer in these states.
        if (Status == State.LookingOut || Status == State.Frisking)
            return;

        if (following != null)
        {
            agent.SetDestination(following.transform.position);
        }

        // Arrival test: path ready and complete, and both the remaining path and the straight
        // distance to the target below 0.33 (0.66 while following). Example: following with
        // remainingDistance 0.5 and the target 0.6 away gives max 0.6 < 0.66, so the target is
        // frisked.
        if (!agent.pathPending && agent.pathStatus == NavMeshPathStatus.PathComplete
            &&
            Mathf.Max(agent.remainingDistance, following != null ? (transform.position - following.transform.position).magnitude : 0) < 0.33f * (following!=null?2:1)
            )
        {
            if (Status == State.Search && CurrentWaypoint != null)
            {
                // The coroutine runs up to its first yield at once, stopping the agent. The
                // successor waypoint chosen below becomes the destination it resumes toward.
                Turn();
            }

            if (following != null)
            {
                Frisk(following);
            }
            else if (CurrentWaypoint != null)
            {
                // A null successor goes through the setter, which stops the agent and sets the
                // circuit to -1.
                CurrentWaypoint = CurrentWaypoint.GetRandomSuccessor();
            }
        }
    }

    // draws the line of sight to the followed or seen humanoid
    void LateUpdate()
    {
        // A pursued target gets a thick red line, a merely seen player a thin black one, and with
        // neither the line is hidden.
        Humanoid target = following ? following : seenPlayer;
        if (target)
        {
            float width = following ? 0.05f : 0.025f;
            lineVisionRenderer.material.SetColor("_Color", following ? Color.red : Color.black);
            lineVisionRenderer.SetWidth(width, width);
            lineVisionRenderer.SetPosition(0, transform.position);
            lineVisionRenderer.SetPosition(1, target.transform.position);
            lineVisionRenderer.enabled = true;
        }
        else
        {
            lineVisionRenderer.enabled = false;
        }
    }

    #endregion
}
