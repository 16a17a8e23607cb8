/*
 * Handles the player's actions: changing pattern from the menu canvas, spraying the nearest poster
 * and measuring distance to the home. Policemen listed in PolicemenSeeingHim are told of each
 * change or reported spray, and the PolicemenManager spawns more policemen at the player's
 * position when the player is seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInteractions : MonoBehaviour {

	//how any polices saw player
	public int SeenByPolicemen;
    public PolicemenManager PoliceMan;

    public List<Policeman> PolicemenSeeingHim;
	public bool IsSuspicious { get; private set; }
	
	public GameObject[] Posters;
	
	public float SprayDist;
	public float HomeEnterDist;
	
	public canvasController canvas;
	public int post;

	void Start () {
		canvas = GameObject.FindGameObjectWithTag("MainMenu").GetComponent<canvasController>();
		if (canvas==null) { Debug.Log("PlayerInteractions:Start(): didnt find canvasController of MainMenu");}
		// Index of the last poster; -1 when the array is empty.
		post= Posters.Length-1;

		GameObject playerHome = GameObject.FindGameObjectWithTag("PlayersHome");
		// The threshold becomes the starting distance to the home, replacing any inspector value.
		HomeEnterDist = (transform.position-playerHome.transform.position).magnitude;

	}
	
	// Update is called once per frame
	void Update () {

	}



	public void EnterHome() {

	}


	public void ChangePattern() {
        var myHumanoid = GetComponent<Humanoid>();
        if (myHumanoid != null) {
            myHumanoid.Pattern = canvas.selectedPatternID;
            // Watching policemen are told first; SeenByPolicemen, a separate count, decides
            // whether extra policemen spawn.
            foreach(Policeman policeman in PolicemenSeeingHim) {
    			policeman.SeeingPlayerChangingPattern(myHumanoid.Pattern);
    		}
            if (SeenByPolicemen > 0) {
                PoliceMan.SpawnPolicemenChange(transform.position, myHumanoid.Pattern);
            }
        }
        else {
            Debug.Log("PlayerInteractions: cannot reach Humanoid component.");
        }
	}
	
	public void ChangePattern(int whichPattern) {
        var myHumanoid = GetComponent<Humanoid>();
        if (myHumanoid != null) {
            // The argument is a slot in the canvas's list of used patterns, not a pattern ID.
            myHumanoid.Pattern = canvas.UsedPatternsID[whichPattern];
            foreach(Policeman policeman in PolicemenSeeingHim) {
                policeman.SeeingPlayerChangingPattern(myHumanoid.Pattern);
            }
            if (SeenByPolicemen> 0) {
                PoliceMan.SpawnPolicemenChange(transform.position, myHumanoid.Pattern);
            }
        }
        else {
            Debug.Log("PlayerInteractions: ChangePattern(int): cannot reach Humanoid component.");
        }
	}
	

	
	public void TrySpray() {
		float placeDist = float.MaxValue;
		GameObject place = null;
		// Linear scan for the closest poster; with no posters place stays null and nothing
		// happens.
		foreach(var one in Posters) {
			float dist = (transform.position-one.transform.position).magnitude;
			if (placeDist>dist) {
				placeDist=dist;
				place = one;
			}
		}
		
		if (place!=null && placeDist<=SprayDist) {
			PosterScript poster = place.GetComponent<PosterScript>();
			
			//ungrayscale
            
			if (!poster.Sprayed) {
				// Counter and score are credited only when the poster had not been sprayed before
				// this call.
				canvas.setRPost();
				canvas.setScore(poster.Score);
			}
			poster.SprayIt();
            
			// Reporting here depends on the list of watching policemen, not on SeenByPolicemen as
			// in ChangePattern.
			if (PolicemenSeeingHim.Count > 0) {
				var myHumanoid = GetComponent<Humanoid>();
				if (myHumanoid == null) {
					Debug.LogError("TrySpray, unable to get humanoid on player.");
				}

				PoliceMan.SpawnPolicemenSpraying(transform.position, myHumanoid.Pattern);

				poster.Reported = true;
				
				foreach(Policeman policeman in PolicemenSeeingHim) {
	    			policeman.SeeingPlayerChangingPattern(myHumanoid.Pattern);
	    		}
			}
		}
	}

		

	public float house(){
		
		GameObject playerHome = GameObject.FindGameObjectWithTag("PlayersHome");
		return (transform.position-playerHome.transform.position).magnitude;
	}
}
