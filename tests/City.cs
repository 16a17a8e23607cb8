using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the city scene as examples/City does and drives its frames; the engine stand-in is static,
// so each test builds the scene anew.
public abstract class City
{
	protected readonly GameRulesScript Rules;
	protected readonly StringWriter Log = new StringWriter();

	protected City()
	{
		Console.SetOut(Log);
		UnityEngine.Random.InitState(7);
		CityScene.Build();
		Rules = GameObject.FindGameObjectWithTag("GameRules").GetComponent<GameRulesScript>();
	}

	protected static void Frames(int count, params string[] held)
	{
		Host.Hold(held);
		for (int i = 0; i < count; i++) Host.Step(1f / 30);
		Host.Hold();
	}

	protected static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }
	protected static canvasController Canvas { get { return GameObject.FindGameObjectWithTag("MainMenu").GetComponent<canvasController>(); } }
	protected static PolicemenManager Manager { get { return GameObject.Find("PolicemenManager").GetComponent<PolicemenManager>(); } }
	protected static GameObject[] Policemen { get { return GameObject.FindGameObjectsWithTag("Policeman"); } }

	// a policeman standing at the place, looking at the point
	protected static Policeman PlacePoliceman(Vector3 place, Vector3 lookAt)
	{
		var go = (GameObject)UnityEngine.Object.Instantiate(Manager.PolicemanPrefab, place, Quaternion.LookRotation(lookAt - place));
		go.GetComponent<NavMeshAgent>().speed = 0;
		return go.GetComponent<Policeman>();
	}
}
