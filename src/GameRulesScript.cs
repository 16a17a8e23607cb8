/*
 * Holds the tunable gameplay values and pushes them onto the camera, the player, policemen,
 * citizens and both spawn managers, each found by tag at the moment of the push. Awake preloads
 * ten small pattern sprites, and Start sets the camera size and finds the main menu canvas. Update
 * toggles music on F12. Only while AdjustableInGame is set, it also lets function and number keys
 * nudge values by AdjustStep, clamped to 0..5, and then re-pushes them. GetPatternBallanced picks
 * a random enabled pattern index from UsedPatterns.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameRulesScript : MonoBehaviour {

	//music
	public bool MusicOn;

	//changes
	public bool AdjustableInGame;
	
	//adjustaments
	public float AdjustStep;

	//camera
	public float CameraSize;
	//citizens
	public float CitizenSpeed;
	//policemen
	public float PolicemenSpeed;
	//player
	public float PlayerSpeed;
	public float PlayerRunSpeed;
	public float MaxStamina;
	public float SprayDelay;
	public float ChangeDelay;

	//policemen
	public float FriskingDelay;
	
	//player interactions
	public float SprayDist;
	public float HomeEnterDist;

	//crowd manager
	public float CitizenSpawnWait;

	//policemen manager
	public float PolicemenSpawnWait;
	public int InitialPolicemenCount;
	public int PolicemenSpawnPatternChange;
	public int PolicemenSpawnSprayingSeen;
	public int PolicemenSpawnPoster;

	//patterns
	public int PlayerInitialPatID;
	/// <summary>
	/// Read by index 0 to 9 in GetPatternBallanced, so it needs at least ten entries; true marks a
	/// pattern as allowed.
	/// </summary>
	public bool[] UsedPatterns;
	
	//patternbubble sprites
	public Sprite[] PatternSprites;
	
	canvasController mainCanvasContr;
	
	
	/// <summary>
	/// Applies speed and frisking delay to the objects tagged Policeman that exist at the time of
	/// the call, and expects each to carry both a NavMeshAgent and a Policeman component.
	/// </summary>
	void UpdatePolicemen() {	
		GameObject[] policemen = GameObject.FindGameObjectsWithTag("Policeman");
		foreach (GameObject onepolice in policemen) {
			NavMeshAgent agent = onepolice.GetComponent<NavMeshAgent>();
			agent.speed = PolicemenSpeed; 
			onepolice.GetComponent<Policeman>().FriskingDelay = FriskingDelay;
		}
	}
	
	void UpdateCitizens() {
		GameObject[] citizens = GameObject.FindGameObjectsWithTag("Crowd");
		foreach (GameObject onecitizen in citizens) {
			NavMeshAgent agent = onecitizen.GetComponent<NavMeshAgent>();
			agent.speed = CitizenSpeed;
		}
	}
	
	void UpdatePlayer() {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		PlayerMovement playerScript = player.GetComponent<PlayerMovement>();
		playerScript.SpeedNotRun = PlayerSpeed;
		playerScript.SpeedRun = PlayerRunSpeed;
		playerScript.MaxStamina = MaxStamina;
		playerScript.ChangingDelay = ChangeDelay;
		playerScript.SprayingDelay = SprayDelay;
		playerScript.EnterHomeDist = HomeEnterDist;
	}
	
	/// <summary>
	/// Copies the spawn counts and spawn wait to the manager; speed and frisking delay are not
	/// passed here, and the F5 to F8 handlers apply those through UpdatePolicemen.
	/// </summary>
	void UpdatePolicemenManager() {
		GameObject managerSearch = GameObject.FindGameObjectWithTag("PoliceManagerTag");
		PolicemenManager manager = managerSearch.GetComponent<PolicemenManager>();
		
		manager.SpawnPatternChange = PolicemenSpawnPatternChange;
		manager.SpawnSpraying = PolicemenSpawnSprayingSeen;
		manager.SpawnPoster = PolicemenSpawnPoster;
		manager.SpawnWait = PolicemenSpawnWait;
	}
	
	void UpdateCrowdManager() {
		GameObject managerSearch = GameObject.FindGameObjectWithTag("CrowdManagerTag");
		CrowdManager manager = managerSearch.GetComponent<CrowdManager>();
		manager.SpawnWait = CitizenSpawnWait;
	}

	
	
	void Awake() {
		// initialize patternbubble sprites
		PatternSprites = new Sprite[10];
		for(int i=0; i<10; ++i) {
			string name= "Pattern_"+i+"_small";
			PatternSprites[i] = Resources.Load<Sprite>(name);
			if (PatternSprites[i]==null) {
				Debug.LogError("GameRulesScript:Awake: unable to load sprite. Name: "+name+" ;");
			}
		}
	}
	
	void Start() {
		GameObject camObj = GameObject.FindGameObjectWithTag("MainCamera");
		if (camObj==null) {
			Debug.LogError("GameRulesScript:Start(): could not find object with tag: MainCamera.");
			// Returning here also skips the menu lookup below, leaving mainCanvasContr unset.
			return;
		}
		Camera cam = camObj.GetComponent<Camera>();
		cam.orthographicSize = CameraSize;
		
		GameObject menuObj = GameObject.FindGameObjectWithTag("MainMenu");
		if (menuObj==null) {
			Debug.LogError("GameRulesScript:Start(): could not find object with tag: MainMenu.");
			return;
		}
		mainCanvasContr = menuObj.GetComponent<canvasController>();
	}
	
	/// <summary>
	/// Clamps an adjusted value to 0..5; for example a PlayerSpeed of 4.8 raised by an AdjustStep
	/// of 0.5 gives 5.3, which is stored as 5.
	/// </summary>
	float CropFloat(float f) {
		if (f<0.0f) { return 0.0f;}
		if (f>5.0f) { return 5.0f;}
		return f;
	}
	
	void Update() {
		//music on/off
		if (Input.GetKeyDown(KeyCode.F12)) {
			MusicOn = !MusicOn;
			GameObject musicObj = GameObject.FindGameObjectWithTag("MainMusic");
			if (musicObj==null) {
				Debug.LogError("GamerRulesScript:Update: could not find object with tag MainMusic");
			}
			else {
				AudioSource musicSource = musicObj.GetComponent<AudioSource>();
				if (musicSource==null) {
					Debug.LogError("GamerRulesScript:Update: could not find audio source");
				}
				else {
					if (MusicOn) {
						musicSource.Play();
					}
					else {
						musicSource.Stop();
					}
				}
			}
		}
		
		//setings changing in-game
		if (!AdjustableInGame) { return; }
		// Each key pair below lowers or raises one value by AdjustStep; GetKeyDown fires once per
		// press, so holding a key changes the value only once.
		if (Input.GetKeyDown(KeyCode.F1)) {
			PlayerSpeed = CropFloat(PlayerSpeed-AdjustStep);
			UpdatePlayer();
		}
		if (Input.GetKeyDown(KeyCode.F2)) {
			PlayerSpeed = CropFloat(PlayerSpeed+AdjustStep);
			UpdatePlayer();
		}
		if (Input.GetKeyDown(KeyCode.F3)) {
			PlayerRunSpeed = CropFloat(PlayerRunSpeed-AdjustStep);
			UpdatePlayer();
		}
		if (Input.GetKeyDown(KeyCode.F4)) {
			PlayerRunSpeed = CropFloat(PlayerRunSpeed+AdjustStep);
			UpdatePlayer();
		}
		
		// Police keys re-push both the policemen and their manager, so existing agents take the
		// new value at once.
		if (Input.GetKeyDown(KeyCode.F5)) {
			PolicemenSpeed = CropFloat(PolicemenSpeed-AdjustStep);
			UpdatePolicemen();
			UpdatePolicemenManager();
		}
		if (Input.GetKeyDown(KeyCode.F6)) {
			PolicemenSpeed = CropFloat(PolicemenSpeed+AdjustStep);
			UpdatePolicemen();
			UpdatePolicemenManager();
		}
		if (Input.GetKeyDown(KeyCode.F7)) {
			FriskingDelay = CropFloat(FriskingDelay-AdjustStep);
			UpdatePolicemen();
			UpdatePolicemenManager();
		}
		if (Input.GetKeyDown(KeyCode.F8)) {
			FriskingDelay = CropFloat(FriskingDelay+AdjustStep);
			UpdatePolicemen();
			UpdatePolicemenManager();
		}
		if (Input.GetKeyDown(KeyCode.F9)) {
			SprayDelay = CropFloat(SprayDelay-AdjustStep);
			UpdatePlayer();
		}
		if (Input.GetKeyDown(KeyCode.F10)) {
			SprayDelay = CropFloat(SprayDelay+AdjustStep);
			UpdatePlayer();
		}
		
		if (Input.GetKeyDown(KeyCode.F11)) {
			ChangeDelay = CropFloat(ChangeDelay-AdjustStep);
			UpdatePlayer();
		}
		// F12 is also read by the music toggle above, so with adjustments enabled one press both
		// toggles music and raises ChangeDelay.
		if (Input.GetKeyDown(KeyCode.F12)) {
			ChangeDelay = CropFloat(ChangeDelay+AdjustStep);
			UpdatePlayer();
		}
		
		// The top-row number keys 1 and 2 lower and raise MaxStamina.
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			MaxStamina = CropFloat(MaxStamina-AdjustStep);
			UpdatePlayer();
		}
		if (Input.GetKeyDown(KeyCode.Alpha2)) {
			MaxStamina = CropFloat(MaxStamina+AdjustStep);
			UpdatePlayer();
		}
	}
	
	/// <summary>
	/// Picks uniformly among enabled patterns: counts the true entries, draws rnd in 0..count-1,
	/// then walks the array and decrements rnd at each enabled index until it drops below zero.
	/// Example: with only indices 1 and 3 enabled the count is 2; rnd 1 becomes 0 at index 1 and -1
	/// at index 3, so 3 is returned. Returns -1 and logs when nothing is enabled.
	/// </summary>
	public int GetPatternBallanced() {
		int totalUsedPatterns = 0;
		for(int i=0; i<10; ++i) { if(UsedPatterns[i]) { totalUsedPatterns += 1; } }
		if (totalUsedPatterns == 0) {
			Debug.LogError("GameRules: No Pattern is allowed.");
			return -1;
		}
		
		int rnd = Random.Range(0,totalUsedPatterns);
		for(int i=0; i<10; ++i) { if(UsedPatterns[i]) { 
				rnd-=1;
				if (rnd<0) { return i; }
		} }		
		
		Debug.LogError("GameRules: No Pattern is selected, that should never happen.");
		return -1;
	}
}
