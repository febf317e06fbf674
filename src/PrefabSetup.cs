/*
 * Moves a prefab's child cubes under a fresh parent placed at their smallest x, counts them into
 * ScoreManager.TotalCubes and measures their x span. FullSetup must run first, since it finds the
 * SceneManager the setup uses.
 */
using System.Linq;
using UnityEngine;

public class PrefabSetup : MonoBehaviour
{
	public float[] Cubeslength;
	public GameObject[] Cubes;
	public float TotalLength;
	public GameObject NewParent;
	public GameObject SceneManager;

	// Start is called before the first frame update
	void Start()
	{

	}
	public void FullSetup()
	{
		SceneManager = GameObject.Find("SceneManager");
		SetupPrefabCubes();
		GetLength();
	}
	public void SetupPrefabCubes()
	{

		NewParent = new GameObject();
		Cubeslength = new float[gameObject.transform.childCount];
		Cubes = new GameObject[gameObject.transform.childCount];
		// Children are gathered before any is detached, since detaching shrinks childCount and
		// shifts indices.
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			Cubes[i] = gameObject.transform.GetChild(i).gameObject;
			SceneManager.GetComponent<ScoreManager>().TotalCubes += 1;
		}


		for (int i = 0; i < Cubes.Length; i++)
		{

			Cubes[i].GetComponent<CubeSetup>().MyPrefab = gameObject;
			Cubes[i].transform.SetParent(null);
			Cubeslength[i] = Cubes[i].transform.position.x;

		}
		NewParent.name = gameObject.name + "Parent";
		NewParent.transform.position = new Vector3(Cubeslength.Min(), 0f, 0f);

		foreach (GameObject item in Cubes)
		{
			item.transform.SetParent(NewParent.transform);
		}

	}
	public void GetLength()
	{

		// Children at x 2, 3 and 5 give a parent at 2 and a length of 3; with no children Min
		// throws.
		TotalLength = Cubeslength.Max() - Cubeslength.Min();
	}
}
