/*
 * On Awake spawns one CubeType at this object's x and z, with y 0 and no rotation.
 */
using UnityEngine;

public class PlaceHere : MonoBehaviour
{

    public GameObject CubeType;
    public Vector3 CubePlace;

    private void Awake()
    {
        CubePlace.x = transform.position.x;
        CubePlace.y = 0f;
        CubePlace.z = transform.position.z;
        Instantiate(CubeType, CubePlace, Quaternion.identity);
    }

    void Update()
    {

    }

}
