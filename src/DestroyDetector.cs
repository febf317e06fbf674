/*
 * Scans upward from this object with three 0.5-unit rays spaced 0.3 apart along z, limited to the
 * Cubes layer mask, and acts by its own tag. A "Destroyer" removes blue cubes for points and ends
 * the game on red ones; a "FrontLine" clears three red cubes when all three lanes hold one and
 * lights highlighter children for red lanes. Scores and progress go through the shared
 * ScoreManager.
 */
using UnityEngine;

public class DestroyDetector : MonoBehaviour
{
	public LayerMask Cubes;
	public GameObject Scoremanager;
	public AudioSource audioData;
	public GameObject Highlighter;
	public AudioClip ThirdNote;
	public AudioClip BlueNote;
	public AudioClip Loose;
	public ScoreManager Scoremang;
	public GameObject PlusTen;
	public GameObject PlusTwinty;
	public Spawner spawner;
	bool FirstLoss = true;


	void Start()
	{
		Scoremang = Scoremanager.GetComponent<ScoreManager>();
		// Each detector zeroes the shared score when it starts.
		Scoremang.Score = 0;
	}
	void Update()
	{
		Ray LeftRay = new Ray(new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.3f), Vector3.up);
		Ray midRay = new Ray(transform.position, Vector3.up);
		Ray rightRay = new Ray(new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.3f), Vector3.up);
		Debug.DrawRay(new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.3f), Vector3.up);
		Debug.DrawRay(transform.position, Vector3.up);
		Debug.DrawRay(new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.3f), Vector3.up);
		RaycastHit DetectorHit;
		RaycastHit leftHit;
		RaycastHit midHit;
		RaycastHit rightHit;
		if (gameObject.tag == "Destroyer")
		{
			// The || chain stops at the first ray that hits, left before middle before right, so
			// DetectorHit holds that one.
			if (Physics.Raycast(LeftRay, out DetectorHit, 0.5f, Cubes) || Physics.Raycast(midRay, out DetectorHit, 0.5f, Cubes) || Physics.Raycast(rightRay, out DetectorHit, 0.5f, Cubes))
			{
				if (DetectorHit.collider.gameObject.tag == "Blue Cube")
				{


					Destroy(DetectorHit.collider.gameObject);
					audioData.PlayOneShot(BlueNote);



					Scoremang.Score += 10;
					GameObject plusTenMarker = Instantiate(PlusTen, DetectorHit.collider.gameObject.transform.position, PlusTen.transform.rotation);
					Destroy(plusTenMarker, 0.2f);
					Scoremang.DestroyedCubes += 1.0f;
					Scoremang.ShowProgress();
				}
				else if (DetectorHit.collider.gameObject.tag == "Red Cube")
				{
					// The loss sound plays once per detector, but GameOver runs and LoserPreafb is
					// set again on every frame that a red cube is the first hit.
					if (FirstLoss)
					{
						audioData.PlayOneShot(Loose);
						FirstLoss = false;
					}
					Scoremang.GameOver();
					Scoremang.LoserPreafb = DetectorHit.collider.gameObject.GetComponent<CubeSetup>().MyPrefab;
				}
			}
		}
		if (gameObject.tag == "FrontLine")
		{

			// All three rays must hit and all three must be red; one blue or empty lane blocks the
			// clear. Each cube is worth 20, giving 60.
			if (Physics.Raycast(LeftRay, out leftHit, 0.5f, Cubes) && Physics.Raycast(midRay, out midHit, 0.5f, Cubes) && Physics.Raycast(rightRay, out rightHit, 0.5f, Cubes) && leftHit.collider.gameObject.tag == "Red Cube" && midHit.collider.gameObject.tag == "Red Cube" && rightHit.collider.gameObject.tag == "Red Cube")
			{
				Destroy(leftHit.collider.gameObject);
				Destroy(midHit.collider.gameObject);
				Destroy(rightHit.collider.gameObject);

				Scoremang.Score += 60;
				Scoremang.DestroyedCubes += 3;
				GameObject[] plusTwentyMarkers = new GameObject[3];
				// Destroy takes effect at frame end, so the destroyed cubes' positions can still
				// be read here.
				plusTwentyMarkers[0] = Instantiate(PlusTwinty, leftHit.collider.gameObject.transform.position, PlusTen.transform.rotation);
				plusTwentyMarkers[1] = Instantiate(PlusTwinty, midHit.collider.gameObject.transform.position, PlusTen.transform.rotation);
				plusTwentyMarkers[2] = Instantiate(PlusTwinty, rightHit.collider.gameObject.transform.position, PlusTen.transform.rotation);
				Destroy(plusTwentyMarkers[0], 0.2f);
				Destroy(plusTwentyMarkers[1], 0.2f);
				Destroy(plusTwentyMarkers[2], 0.2f);
				Scoremang.ShowProgress();



				audioData.PlayOneShot(ThirdNote);
			}
			// Highlighter child 2 tracks the left lane, 1 the middle and 0 the right; its renderer
			// turns on for a red hit, off for no hit, and stays as it was for any other cube.
			if (Physics.Raycast(LeftRay, out leftHit, 0.5f, Cubes))
			{
				if (leftHit.collider.gameObject.tag == "Red Cube")
				{
					Highlighter.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = true;
				}
			}
			else
			{
				Highlighter.transform.GetChild(2).GetComponent<MeshRenderer>().enabled = false;
			}
			if (Physics.Raycast(midRay, out midHit, 0.5f, Cubes))
			{
				if (midHit.collider.gameObject.tag == "Red Cube")
				{
					Highlighter.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = true;
				}
			}
			else
			{
				Highlighter.transform.GetChild(1).GetComponent<MeshRenderer>().enabled = false;
			}
			if (Physics.Raycast(rightRay, out rightHit, 0.5f, Cubes))
			{
				if (rightHit.collider.gameObject.tag == "Red Cube")
				{
					Highlighter.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
				}
			}
			else
			{
				Highlighter.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
			}


		}
	}

}
