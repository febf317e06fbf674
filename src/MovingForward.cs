/*
 * Steps the object in -x by Factor every time seconds, keeping its starting y and z. Update asks
 * each frame, but Waiting lets only one timed coroutine run at once; with Factor 0.2 and time 0.5,
 * x goes 5, 4.8, 4.6.
 */
using System.Collections;
using UnityEngine;

public class MovingForward : MonoBehaviour
{
	public float time;
	public float Factor;
	Vector3 StartingPos;
	public bool Waiting;
	float LastXPos;
	public bool InFront;
	// Start is called before the first frame update
	void Start()
	{
		StartingPos = transform.position;
		LastXPos = transform.position.x;
		Waiting = false;
	}

	// Update is called once per frame
	void Update()
	{
		StartCo();
	}

	public void StartCo()
	{

		if (!Waiting)
		{

			StartCoroutine(WaitForNextMove());

		}
	}
	public IEnumerator WaitForNextMove()
	{
		Waiting = true;
		yield return new WaitForSeconds(time);

		transform.position = new Vector3(LastXPos - Factor, StartingPos.y, StartingPos.z);

		LastXPos = transform.position.x;

		Waiting = false;
	}
}
