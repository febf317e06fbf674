/*
 * Carries a cube on the Pusher object until something just ahead along its -right axis blocks it,
 * then detaches it so it waits. Each LateUpdate casts two short rays; a gate or an already-waiting
 * cube stops it, while a clear path or a moving cube reattaches it, so waiting spreads back along
 * a row.
 */
using UnityEngine;

public class CubeSetup : MonoBehaviour
{
	[SerializeField]
	GameObject Pusher;
	const float Grid = .2f;
	public int CurPlace;
	public bool Waiting;
	public GameObject SceneManager;
	public GameObject MyPrefab;

	void Start()
	{
		Pusher = GameObject.Find("Pusher");
		SceneManager = GameObject.Find("SceneManager");
		CheckPlace();
	}

	void LateUpdate()
	{
		if (transform.position.x > 8)
		{
			GetComponent<MeshRenderer>().enabled = false;
		}
		else
		{
			GetComponent<MeshRenderer>().enabled = true;
		}
		float maxExtent = GetComponent<MeshFilter>().mesh.bounds.extents.y;
		Vector3 topOrigin = new Vector3(transform.position.x, (maxExtent * transform.localScale.y) + transform.position.y, transform.position.z);
		// The rays start at the mesh's top edge and 0.1 above its bottom edge; with extents.y 0.5,
		// scale 1 and y 0 that gives heights 0.5 and -0.4.
		Vector3 bottomOrigin = new Vector3(transform.position.x, (-maxExtent * transform.localScale.y) + 0.1f + transform.position.y, transform.position.z);

		Ray bottomRay = new Ray(bottomOrigin, -transform.right);
		Ray topRay = new Ray(topOrigin, -transform.right);
		Debug.DrawRay(topOrigin, -transform.right * Grid);
		Debug.DrawRay(bottomOrigin, -transform.right * Grid);
		RaycastHit Hit;

		// If the top ray hits, the bottom one is not cast, so Hit holds the top hit.
		if (Physics.Raycast(topRay, out Hit, Grid) || Physics.Raycast(bottomRay, out Hit, Grid))
		{

			if (Hit.collider.gameObject.tag == "Gate")
			{
				transform.parent = null;
				Waiting = true;
			}
			else if (Hit.collider.gameObject.tag.Contains("Cube") && Hit.collider.gameObject.GetComponent<CubeSetup>().Waiting)
			{
				transform.parent = null;
				Waiting = true;
			}
			else if (Hit.collider.gameObject.tag.Contains("Cube") && !Hit.collider.gameObject.GetComponent<CubeSetup>().Waiting)
			{
				transform.SetParent(Pusher.transform);
				Waiting = false;
			}
		}
		else
		{
			transform.SetParent(Pusher.transform);
			Waiting = false;
		}



	}

	public void CheckPlace()
	{
		if (transform.position.z < 0)
		{
			CurPlace = 0;
		}
		else if (transform.position.z == 0)
		{
			CurPlace = 1;
		}
		else if (transform.position.z > 0)
		{
			CurPlace = 2;
		}
	}

}
