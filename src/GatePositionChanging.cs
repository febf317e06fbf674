/*
 * Moves a gate between four heights with W and S and colors three indicator groups to match. The
 * key handlers only change currentPos; Update then rewrites the position and all indicator
 * materials from it every frame, so setting currentPos from elsewhere also takes effect.
 */
using UnityEngine;

public class GatePositionChanging : MonoBehaviour
{
    public int currentPos;
    public Vector3 Startingscale;
    public Material Red;
    public Material Blue;
    public GameObject UpperIndi;
    public GameObject MidIndi;
    public GameObject LowreIndi;
    public Vector2 startPos;
    public Vector2 direction;

    void Start()
    {
        // Despite its name, Startingscale stores the starting world position, the base for every
        // height.
        Startingscale = transform.position;
    }
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.W))
        {
            GateUP();
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            GateDOWN();
        }
        // Each step raises the gate 0.2 above the start; red fills from the bottom, lower at 1,
        // middle at 2, upper at 3. Values outside 0 to 3 leave everything unchanged.
        switch (currentPos)
        {
            case 0:
                transform.position = Startingscale;
                ChangeUpperColor(Blue);
                ChangeMidColor(Blue);
                ChangeLowerColor(Blue);
                break;
            case 1:
                transform.position = new Vector3(Startingscale.x, Startingscale.y + 0.2f, Startingscale.z);
                ChangeUpperColor(Blue);
                ChangeMidColor(Blue);
                ChangeLowerColor(Red);
                break;
            case 2:
                transform.position = new Vector3(Startingscale.x, Startingscale.y + 0.4f, Startingscale.z);
                ChangeUpperColor(Blue);
                ChangeMidColor(Red);
                ChangeLowerColor(Red);
                break;
            case 3:
                transform.position = new Vector3(Startingscale.x, Startingscale.y + 0.6f, Startingscale.z);
                ChangeUpperColor(Red);
                ChangeMidColor(Red);
                ChangeLowerColor(Red);
                break;
        }
    }
    public void ChangeUpperColor(Material CurMaterial)
    {
        // Iterating a Transform visits only its direct children, and each must have a
        // MeshRenderer.
        foreach (Transform item in UpperIndi.transform)
        {
            item.GetComponent<MeshRenderer>().material = CurMaterial;

        }
    }
    public void ChangeMidColor(Material CurMaterial)
    {
        foreach (Transform item in MidIndi.transform)
        {
            item.GetComponent<MeshRenderer>().material = CurMaterial;

        }
    }
    public void ChangeLowerColor(Material CurMaterial)
    {
        foreach (Transform item in LowreIndi.transform)
        {
            item.GetComponent<MeshRenderer>().material = CurMaterial;

        }
    }
    public void GateUP()
    {

        // Incrementing only from 2 or below caps currentPos at 3; GateDOWN likewise stops at 0.
        if (currentPos <= 2)
        {
            currentPos++;
        }
    }
    public void GateDOWN()
    {

        if (currentPos >= 1)
        {
            currentPos--;
        }
    }
}
