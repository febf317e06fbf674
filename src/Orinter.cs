using UnityEngine;

public class Orinter : MonoBehaviour
{
	public Camera GateCamera;
	public Material Normal;
	public Material Glass;
	public Camera CubesCamear;
	public GameObject Gate;
	public GameObject Bars;
	bool GateCameraOn;
	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Toggles between the two cameras, and the first press switches to GateCamera.
	/// </summary>
	public void onPress()
	{
		if (!GateCameraOn)
		{
			GateCameraOn = true;
			CubesCamear.enabled = false;
			GateCamera.enabled = true;
		}
		else if (GateCameraOn)
		{
			GateCameraOn = false;
			CubesCamear.enabled = true;
			GateCamera.enabled = false;
		}
	}
}
