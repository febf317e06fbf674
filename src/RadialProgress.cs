/*
 * Drains a radial fill image once Lost is set, using unscaled real time, and raises Done once the
 * drain has run for more than about 1.56 seconds.
 */
using UnityEngine;
using UnityEngine.UI;


public class RadialProgress : MonoBehaviour
{

    public Image LoadingBar;

    public GameObject[] Reset;

    public bool Lost;
     
    float CurTime;
  
    float Timer;

    bool Once = true;

    public bool Done;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Lost)
        {

            if (Once)
            {
                CurTime = Time.realtimeSinceStartup;
            }
            Once = false;
            // Real time keeps advancing while GameOver holds Time.timeScale at 0. Timer grows
            // every frame, so the amount taken off the fill each frame grows too, and the drain
            // speeds up.
            Timer = Time.realtimeSinceStartup-CurTime;
            LoadingBar.fillAmount -= Timer / 800;


            if (Timer / 800 > 0.00195f)
            {
                Done = true;
            }
        }
       
    }
}
