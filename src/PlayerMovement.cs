using UnityEngine;


/// <summary>
/// Drives the player through a small state machine: free movement while Walking or Running, and
/// timed Spraying and Changing actions during which the player stands still. Every action sound
/// goes through the same AudioSource, so starting one clip replaces the last.
/// </summary>
public class PlayerMovement : MonoBehaviour {
	public float SpeedNotRun; // speed when player is not running
    public float SpeedRun; // speed when player runs
    public float EnterHomeDist;
    public Vector3 velocity { get; private set; } // player velocity
    // Components
    public CharacterController charController;

    public enum States {
        Walking,
        Running,
        Spraying,
        Changing1, Changing2, Changing3, Changing4, Changing5
    }
    // Parameters for setting the delays
    public float SprayingDelay;
    public float ChangingDelay;
    // these are needed for knowing when did we start action
    public float time;
    public float timer;
    public float rPost;
    // THIS IS THE CURRENT STATE OF THE PLAYER
    public States CurrentState;

    // cloud above the robot when he is in idle
    public GameObject ChangingCloud;
    // stamina bar
    public GameObject StaminaBar;
    // canvas
    public canvasController canvas;
    AudioSource AudioSource;

    // Sounds
    public AudioClip sprayingSound;
    public AudioClip runningSound;
    public AudioClip changingSound;
    public float MaxStamina;
    public float CurrentStamina;
    public float CurrentSpeed;

	// Use this for initialization
	void Start () {
        charController = GetComponent<CharacterController>();
        AudioSource = transform.GetComponent<AudioSource>();
        time = 0f;
        timer = 0f;
        SetChangingCloudVisibility(false);
        CurrentState = States.Walking;
        CurrentStamina = 0f;
        CurrentSpeed = 0f;
        rPost = 9f;

        // The null check only covers a missing GameRulesScript component, so an object tagged
        // GameRules must exist. If the rules are missing, stamina stays at 0 and running can never
        // start.
        GameRulesScript gameRules = GameObject.FindGameObjectWithTag("GameRules").GetComponent<GameRulesScript>();
        canvas = GameObject.FindGameObjectWithTag("MainMenu").GetComponent<canvasController>();
        if (gameRules == null)
        {
            Debug.Log("PlayerMovement:Start(): could not find game rules");
        }
        else
        {
            SpeedNotRun = gameRules.PlayerSpeed;
            SpeedRun = gameRules.PlayerRunSpeed;
            CurrentSpeed = SpeedNotRun;
            SprayingDelay = gameRules.SprayDelay;
            ChangingDelay = gameRules.ChangeDelay;
            MaxStamina = gameRules.MaxStamina;
            CurrentStamina = MaxStamina;
            EnterHomeDist = gameRules.HomeEnterDist;
            GetComponent<Humanoid>().Pattern = gameRules.PlayerInitialPatID;
        }
        

        // The stamina bar stays hidden until running starts.
        StaminaBar.GetComponent<SpriteRenderer>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

        // This is checked before the state switch so muting works in every state. It needs an
        // object tagged MainMusic that has an AudioSource.
        if (Input.GetButtonDown("Mute Music") == true)
        {
            AudioSource audioSource = GameObject.FindGameObjectWithTag("MainMusic").GetComponent<AudioSource>();
            if (audioSource.isPlaying == true)
            {
                audioSource.Stop();
            }
            else
            {
                audioSource.Play();
            }
        }
        
        // Only Walking reads new action input, so an action can only start from Walking.
        switch (this.CurrentState)
        {
            case States.Walking:
                // we are idle
                // check inputs
                CheckAndInitializeSpraying();
                if (CurrentState != States.Walking) // if state changed, we dont want to do anything
                {
                    break;
                }
                CheckAndInitializeChanging();
                if (CurrentState != States.Walking) // if state changed, we dont want to do anything
                {
                    break;
                }
                CheckAndInitializeRunning();
                if (CurrentState != States.Walking) // if state changed, we dont want to do anything
                {
                    break;
                }
                // here we are in Walking state and the players didnt just start any action
                if (CurrentStamina < MaxStamina) { CurrentStamina += Time.deltaTime * 0.8f; }
                MoveCharacter(SpeedNotRun);
                break;
            case States.Running:
                // we are running
                if (CurrentStamina <= 0 || Input.GetButtonUp("Run") == true)
                {
                    transform.GetComponent<AudioSource>().Stop();
                    SetStaminaVisibility(false);
                    CurrentState = States.Walking;
                }
                else
                {
                    // if the button is still pressed
                    if (Input.GetButton("Run") == true && CurrentStamina > 0)
                    {
                        // Stamina drains at 1 per second against 0.8 regained, so a full bar of 4
                        // gives 4 s of running.
                        CurrentStamina -= Time.deltaTime;
                    }
                    MoveCharacter(SpeedRun);
                }
                break;
            case States.Spraying:
                // spraying logic is in PlayerInteractions, because the player can spray either
                // walls or body parts, which he stumble upon
                if (Time.time > time)
                {
                    PlayerInteractions PI = GetComponent<PlayerInteractions>();
                    PI.TrySpray();
                    transform.GetComponent<AudioSource>().Stop();
                    CurrentState = States.Walking;
                    SetChangingCloudVisibility(false);
                }
                else if (Input.GetButtonUp("Spraying") == true)
                {
                    CurrentState = States.Walking;
                    transform.GetComponent<AudioSource>().Stop();
                    SetChangingCloudVisibility(false);
                }
                break;
            case States.Changing1:
                // Changing1 to Changing5 map to pattern indices 0 to 4. If the deadline passes and
                // the button is released in the same frame, StopChanging runs twice, which only
                // repeats the same reset.
                if (Time.time > time)
                {
                    PlayerInteractions PI = GetComponent<PlayerInteractions>();
                    PI.ChangePattern(0);
                    StopChanging();
                }
                if (Input.GetButtonUp("Change1") == true)
                {
                    StopChanging();
                }
                break;
            case States.Changing2:
                if (Time.time > time)
                {
                    PlayerInteractions PI = GetComponent<PlayerInteractions>();
                    PI.ChangePattern(1);
                    StopChanging();
                }
                if (Input.GetButtonUp("Change2") == true)
                {
                    StopChanging();
                }
                break;
            case States.Changing3:
                if (Time.time > time)
                {
                    PlayerInteractions PI = GetComponent<PlayerInteractions>();
                    PI.ChangePattern(2);
                    StopChanging();
                }
                if (Input.GetButtonUp("Change3") == true)
                {
                    StopChanging();
                }
                break;
            case States.Changing4:
                if (Time.time > time)
                {
                    PlayerInteractions PI = GetComponent<PlayerInteractions>();
                    PI.ChangePattern(3);
                    StopChanging();
                }
                if (Input.GetButtonUp("Change4") == true)
                {
                    StopChanging();
                }
                break;
            case States.Changing5:
                if (Time.time > time)
                {
                    PlayerInteractions PI = GetComponent<PlayerInteractions>();
                    PI.ChangePattern(4);
                    StopChanging();
                }
                if (Input.GetButtonUp("Change5") == true)
                {
                    StopChanging();
                }
                break;
            default:
                Debug.LogError("Unknown state");
                break;
        }
    }

    // rotates player left 90 degrees
    void RotateLeft()
    {
        transform.Rotate(Vector3.down * (-90));
    }

    /// <summary>
    /// Called only from Walking, so the state test at the end is true only when a Change button was
    /// just pressed. If several are pressed in one frame, the last check wins, e.g. Change5 over
    /// Change1.
    /// </summary>
    void CheckAndInitializeChanging()
    {
        // checks inputs and if so, initializes the changing
        // arguably this is the inefficient way, but oh well
        if (Input.GetButtonDown("Change1") == true)
        {
            CurrentState = States.Changing1;
        }
        if (Input.GetButtonDown("Change2") == true)
        {
            CurrentState = States.Changing2;
        }
        if (Input.GetButtonDown("Change3") == true)
        {
            CurrentState = States.Changing3;
        }
        if (Input.GetButtonDown("Change4") == true)
        {
            CurrentState = States.Changing4;
        }
        if (Input.GetButtonDown("Change5") == true)
        {
            CurrentState = States.Changing5;
        }
        if (CurrentState == States.Changing1 ||
            CurrentState == States.Changing2 ||
            CurrentState == States.Changing3 ||
            CurrentState == States.Changing4 ||
            CurrentState == States.Changing5)
        {
            // in case we started changing
            GetComponent<AudioSource>().clip = changingSound;
            GetComponent<AudioSource>().Play();
            time = Time.time + ChangingDelay;
            SetChangingCloudVisibility(true);
        }
    }

    void CheckAndInitializeSpraying()
    {
        if (Input.GetButtonDown("Spraying") == true)
        {
            PlayerInteractions PI = GetComponent<PlayerInteractions>();
            // Near enough to the house, with canvas.rPost below 9, the spray button ends the game
            // through scoreScreen instead of spraying, and the state stays Walking.
            if (PI.house() < EnterHomeDist && canvas.rPost < 9)	// when the player is near enough his house window, he can't spray.
            {
                canvas.scoreScreen(); // You win here. yay
            }
            else
            {
                CurrentState = States.Spraying;
                GetComponent<AudioSource>().clip = sprayingSound;
                GetComponent<AudioSource>().Play();
                time = Time.time + SprayingDelay;
                SetChangingCloudVisibility(true);
            }
        }
    }

    void CheckAndInitializeRunning()
    {
        // we gotta make sure that he has enough stamina
        if (Input.GetButtonDown("Run") == true && CurrentStamina > MaxStamina*0.5f)
        {
            GetComponent<AudioSource>().clip = runningSound;
            GetComponent<AudioSource>().Play();
            SetStaminaVisibility(true);
            CurrentState = States.Running;
        }
    }

    void MoveCharacter(float Speed)
    {
        Vector3 movement = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
        // Only input longer than 1 is normalized, so diagonals are no faster than straight moves
        // while partial analog tilt keeps its lower speed.
        if (movement.sqrMagnitude > 1.0f)
        {
            movement.Normalize();
        }
        // velocity is a quarter of the real move speed and is cleared below an input length of
        // 0.1. For example, Speed 4 at full stick gives a velocity of length 1.
        velocity = movement * Speed * 0.25f;
        if (movement.sqrMagnitude > 0.01)
        {
            // Facing only changes past the dead zone, so a standing player keeps the last heading.
            transform.LookAt(transform.position + movement, transform.up);
        }
        else
        {
            velocity = default(Vector3);
        }
        // The actual displacement uses the full Speed, not velocity.
        charController.Move(movement * Time.deltaTime * Speed);
        var charTransform = charController.transform;
        // Height is forced back to 0 after every move, which keeps the player on the ground plane.
        charTransform.localPosition = charTransform.localPosition - new Vector3(0, charTransform.localPosition.y, 0);
    }

    void StopChanging()
    {
        // stops action and returns to walk state
        CurrentState = States.Walking;
        SetChangingCloudVisibility(false);
        GetComponent<AudioSource>().Stop();
    }

    void SetChangingCloudVisibility(bool visible)
    {
        // enables or disables cloud, that is above the model, when we are changing
        ChangingCloud.GetComponent<SpriteRenderer>().enabled = visible;
    }

    void SetStaminaVisibility(bool visible)
    {
        // enables or disables the green beam, that displays his stamina level right
        // beside the robot
        StaminaBar.GetComponent<SpriteRenderer>().enabled = visible;
    }


    /// <summary>
    /// Disabling the component stops Update entirely: no movement, action input, stamina
    /// regeneration or mute toggle until Continue is called.
    /// </summary>
    public void Halt()
    {
        enabled = false;
    }

    public void Continue()
    {
        enabled = true;
    }
}
