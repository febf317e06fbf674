/*
 * Builds one level's row of prefabs. Start reads the level, sets the prefab count and
 * MovingForward timing, fills an index pool and places the prefabs. Level 1 places FirstPrefabs in
 * order, and other levels draw random Prefabs indices from the pool. Each prefab is placed along x
 * after the one before it. Continue shifts surviving cubes and records the first prefab that still
 * has one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{

    public Vector3 SpawnPoint;

    public GameObject[] FirstPrefabs;

    public GameObject[] Prefabs;

    public GameObject[] ScenePrefabs;

    public GameObject ThePrefab;

    bool DoneOnce;


    /// <summary>
    /// This is the pool of Prefabs indices, and PickRandNum removes each entry it returns.
    /// </summary>
    public List<int> numbers = new List<int>();

    int pickedNum;

    int PrevNum;
    public float SpawnNum;

    public GameObject LevelMang;

    public int curLevel;

    

    public MovingForward MovingFor;

    // Use this for initialization
    void Start()
    {

        curLevel = LevelMang.GetComponent<LevelsManager>().CurLevel;

        SpawnNum = SetupSpawnNum();

        SpawnPoint = GameObject.Find("SpawnPoint").transform.position;

        // Whole index sets are appended until the pool is larger than SpawnNum. With 3 prefabs and
        // SpawnNum 5, the count goes 3 then 6, so picks never run dry, though an index can repeat.
        do

        {
            for (int i = 0; i < Prefabs.Length; i++)
            {
                numbers.Add(i);

            }

        } while (SpawnNum >= numbers.Count);       

        PlacePrefabs();

       

    }

    /// <summary>
    /// Higher levels give more prefabs and a shorter MovingForward time. Level 3 gives ceil(5.25) =
    /// 6 at 0.25, level 7 gives ceil(10.5) = 11 at 0.2, and level 15 gives 15 at 0.18.
    /// </summary>
    public float SetupSpawnNum()
    {
        if (curLevel ==1)
        {
            SpawnNum = 4;
            MovingFor.time = 0.3f;
        }
        else if (curLevel <5)
        {
            SpawnNum = Mathf.Ceil(curLevel * 1.75f);
            MovingFor.time = 0.25f;
        }
        else if (curLevel < 10)
        {
            SpawnNum = Mathf.Ceil(curLevel * 1.5f);
            MovingFor.time = 0.2f;
        }
        else if (curLevel < 20)
        {
            SpawnNum = Mathf.Ceil(curLevel );
            MovingFor.time = 0.18f;
        }
        else if (curLevel < 30)
        {
            SpawnNum = Mathf.Ceil(curLevel );
            MovingFor.time = 0.15f;
        }

        return SpawnNum;
        
    }

    public int PickRandNum()
    {
        // The integer Random.Range excludes its upper bound, so any pool position can be chosen.
        int rnd = Random.Range(0, numbers.Count);

        pickedNum = numbers[rnd];
        numbers.RemoveAt(rnd);
        return pickedNum;
    }

    public void PlacePrefabs()
    {

        // After Ceil, SpawnNum holds a whole number whose text, such as "6", parses as an int
        // array size.
        ScenePrefabs = new GameObject[int.Parse(SpawnNum.ToString())];


        if (curLevel == 1)
        {
            for (int i = 0; i < FirstPrefabs.Length; i++)
            {
                ScenePrefabs[i] = Instantiate(FirstPrefabs[i]);

                ScenePrefabs[i].GetComponent<PrefabSetup>().FullSetup();

                GameObject parent = ScenePrefabs[i].GetComponent<PrefabSetup>().NewParent;

                // The first prefab aligns its parent to SpawnPoint's x. Each later one sits at the
                // previous parent's x plus that prefab's TotalLength plus 1, so a parent at 10
                // with length 5 puts the next at 16.
                if (!DoneOnce)
                {
                    parent.transform.position = new Vector3(SpawnPoint.x, parent.transform.position.y, parent.transform.position.z);
                    PrevNum = i;
                }
                else
                {
                    float PrevLength = ScenePrefabs[PrevNum].GetComponent<PrefabSetup>().TotalLength;

                    GameObject PrevParent = ScenePrefabs[PrevNum].GetComponent<PrefabSetup>().NewParent;

                    parent.transform.position = new Vector3(PrevParent.transform.position.x + PrevLength + 1, parent.transform.position.y, parent.transform.position.z);

                    PrevNum = i;
                }
                DoneOnce = true;

            }

        }
        else
        {
            for (int i = 0; i < SpawnNum; i++)
            {

                int Num = PickRandNum();
                // The pool index chooses which prefab to create, so repeats occur only where the
                // pool holds duplicates.
                ScenePrefabs[i] = Instantiate(Prefabs[Num]);
                ScenePrefabs[i].GetComponent<PrefabSetup>().FullSetup();

                
                
                GameObject parent = ScenePrefabs[i].GetComponent<PrefabSetup>().NewParent;

                if (!DoneOnce)
                {
                    parent.transform.position = new Vector3(SpawnPoint.x,parent.transform.position.y,parent.transform.position.z);
                    PrevNum = i;
                }
                else
                {
                    float PrevLength = ScenePrefabs[PrevNum].GetComponent<PrefabSetup>().TotalLength;

                    GameObject PrevParent = ScenePrefabs[PrevNum].GetComponent<PrefabSetup>().NewParent;

                    parent.transform.position = new Vector3(PrevParent.transform.position.x + PrevLength + 1, parent.transform.position.y, parent.transform.position.z);
                    
                    PrevNum = i;
                }
                DoneOnce = true;
            }
        }
        
    }

    public void Continue()
    {
        // Every surviving cube in every placed prefab moves 2 units along x.
        foreach (GameObject ScenePrefab in ScenePrefabs)
        {
                foreach (GameObject Cube in ScenePrefab.GetComponent<PrefabSetup>().Cubes)
            {
                if (Cube != null)
                {
                    Cube.transform.position = new Vector3(Cube.transform.position.x + 2, Cube.transform.position.y, Cube.transform.position.z);
                }
            }
        }


       // ThePrefab becomes the first prefab, in placement order, that still holds a non-null cube.
       // If no prefab has one, ThePrefab keeps its old value.
       foreach(GameObject BehindPrefab in ScenePrefabs)
        {
            foreach(GameObject Cube in BehindPrefab.GetComponent<PrefabSetup>().Cubes)
            {
                if(Cube != null)
                {
                    ThePrefab = BehindPrefab;
                    return;
                }
            }
        }
    }
}
