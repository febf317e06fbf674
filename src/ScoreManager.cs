/*
 * Shows the score, the level numbers and a progress bar for the current level. It also runs the
 * game-over and continue flow. GameOver picks which game-over children to show from the ad state,
 * hides the other menus, pauses time and starts the RadialProgress drain. Continue either goes
 * through the LevelsManager ad or, after a no-ads purchase, calls ContinueWithResults directly.
 * ContinueWithResults clears the losing prefab's cubes, counts them toward progress and resumes
 * time. ShowProgress hands off to LevelsManager when every cube is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{

    public GameObject ScoreObject;

    public int Score;

    public GameObject GameOverobj;

    Text ScoreText;

    public GameObject LoadingBar;

    public GameObject LoserPreafb;

    public Text GameOverText;

    float deltaTime;

    public float TotalCubes;

    public float DestroyedCubes;

    public float Percentage;

    public GameObject ProgressBar;

    public bool ShownAd;

    public Spawner spawner;

    public GameObject LevelPassedUI;

    LevelsManager lvlmanager;

    public Text CurrentLevel;

    public Text CurrentLevelOpening;

    public Text NextLevel;

    public Text PassedLevel;

    public GameObject NoadsUI;

    // Use this for initialization
    void Start()
    {
        ScoreText = ScoreObject.GetComponent<Text>();

        // The manager is found by object name, and every later method here reads lvlmanager, so
        // Start must run first.
        lvlmanager = GameObject.Find("LevelManager").GetComponent<LevelsManager>();

        CurrentLevel.text = lvlmanager.CurLevel.ToString();
        CurrentLevelOpening.text = lvlmanager.CurLevel.ToString();
        PassedLevel.text = lvlmanager.CurLevel.ToString();
        // The next-level label is the current level plus one, so level 3 shows 4.
        NextLevel.text = (lvlmanager.CurLevel+1).ToString();

        // Time.timeScale is restored here because GameOver leaves it at 0.
        if (lvlmanager.Started)
        {
            Time.timeScale = 1;
        }

        if (lvlmanager.NoAdsPurchased)
        {
            NoadsUI.SetActive(false);
        }
    }



    // Update is called once per frame
    void Update()
    {
            ScoreText.text = Score.ToString();
    }



    public void GameOver()
    {

        foreach (Transform child in GameOverobj.transform)
        {

            // In this branch every child is shown except a Reset-tagged one, which stays hidden
            // until the radial bar reports Done. In the other branch every child except a
            // Continue-tagged one is shown.
            if (lvlmanager.CanShowAd || !ShownAd)
            {
                child.gameObject.SetActive(true);

                if (child.tag =="Reset" && !LoadingBar.GetComponent<RadialProgress>().Done)
                {
                    child.gameObject.SetActive(false);
                }
                else
                {
                    child.gameObject.SetActive(true);
                }
            }
            else if(!lvlmanager.CanShowAd || ShownAd)
            {
                if (child.tag != "Continue")
                {
                    child.gameObject.SetActive(true);
                }
                
            }
        }
        GameOverText.text =Score.ToString();

        GameObject Menus = GameObject.Find("Menus");
        foreach (Transform child in Menus.transform)
        {
            if (child.gameObject.tag != "GameOver")
            {
                child.gameObject.SetActive(false);
            }
        }
        

        // Gameplay stops here, but the radial drain still runs because it uses real time.
        Time.timeScale = 0;

        LoadingBar.GetComponent<RadialProgress>().Lost = true;
        
    }


    public void GameReset()
    {
        SceneManager.LoadScene("10");
    }

    public void ShowProgress()
    {

        if(ProgressBar != null)
        {
            // Progress is a plain fraction, so 15 of 60 cubes scales the bar to 0.25 on x.
            Percentage = DestroyedCubes / TotalCubes;

            ProgressBar.GetComponent<RectTransform>().localScale = new Vector3(Percentage,1,1);
        }

        // The level passes only on exact equality of the two counts.
        if (DestroyedCubes == TotalCubes)
        {
            lvlmanager.CurrentUI = LevelPassedUI;
            lvlmanager.SetupLevel();
        }
    }

    public void Continue()
    {
        // Without a purchase, an ad may be shown only once. With a purchase, the game continues at
        // once. Otherwise the call does nothing.
        if (!ShownAd && !lvlmanager.NoAdsPurchased)
        {
            lvlmanager.ShowContinueAd();
        }
        else if(lvlmanager.NoAdsPurchased)
        {
            ContinueWithResults();
        }
    }

    public void ContinueWithResults()
    {
        spawner.Continue();

        // Destroy takes effect at the end of the frame, so each live cube is still non-null and
        // counted once. Entries destroyed earlier compare equal to null and are skipped.
        foreach (GameObject cube in LoserPreafb.GetComponent<PrefabSetup>().Cubes)

        {
            Destroy(cube);

            if (cube != null)
            {
                DestroyedCubes++;
            }
        }
        ShowProgress();

        foreach (Transform child in GameOverobj.transform)
        {
            child.gameObject.SetActive(false);
        }
        Time.timeScale = 1;

        // Setting this blocks a second ad continue and switches GameOver to the branch without
        // Continue.
        ShownAd = true;
    }


    public void Purchase()
    {
        NoadsUI.SetActive(false);
    }

    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }
}
