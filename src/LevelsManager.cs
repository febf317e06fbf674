/*
 * Keeps one manager across scene loads that stores the current level and the no-ads flag in
 * PlayerPrefs, pauses play until the start UI is dismissed, and chooses between ads and the next
 * level. SetupLevel either shows an interstitial video or waits two seconds and loads the next
 * scene; ShowContinueAd plays a rewarded video whose result makes ScoreManager continue or reset.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
public class LevelsManager : MonoBehaviour
{
    public int CurLevel;
    public GameObject GameStartUI;
    public GameObject CurrentUI;
    public GameObject TapToStart;
    public bool Started;
    static LevelsManager instance = null;
    public int Status;
    private bool AlreadySaw;
    public bool NoAdsPurchased;
    public bool CanShowAd;
    string gameId = "YOUR_GAME_ID";
    public bool Muted;
    void Awake()
    {
        if (PlayerPrefs.GetInt("NoAdsPurchased") == 1)
        {
            NoAdsPurchased = true;
        }
        // GetInt returns 0 for a missing key, so a first run starts at level 1 and saves it.
        if (PlayerPrefs.GetInt("CurrentLevel") == 0)
        {
            CurLevel = 1;
            PlayerPrefs.SetInt("CurrentLevel", 1);

        }
        else
        {
            CurLevel = PlayerPrefs.GetInt("CurrentLevel");
        }

        // A copy created by a reloaded scene destroys itself and returns before ad initialization,
        // leaving the first instance in charge.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize(gameId,true);
        }
    }

    private void Start()
    {
        if (!Started)
        {
            GameStartUI.SetActive(true);
            // A timeScale of 0 halts scaled time until StartTheGame restores it.
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
        }
    }


    public void StartTheGame()
    {
        Started = true;
        Time.timeScale = 1f;
        GameStartUI.SetActive(false);
    }

    public void SetupLevel()
    {

        // Without no-ads and without a just-watched rewarded video, Random.Range(0, 2) returns 0
        // or 1, so an ad is tried half the time.
        if (!AlreadySaw && !NoAdsPurchased)
        {
            int num = Random.Range(0, 2);
            if (num == 1)
            {
                ShowRandomAd();
            }
            else
            {
                StartCoroutine(WaitForNextLevel());

            }
        }
        else if (AlreadySaw || NoAdsPurchased)
        {
            StartCoroutine(WaitForNextLevel());
        }
        // Clearing AlreadySaw here means a watched rewarded video skips only the next interstitial
        // chance.
        AlreadySaw= false;
    }
    public IEnumerator WaitForNextLevel()
    {
        CurrentUI.SetActive(true);
        // WaitForSeconds uses scaled time, so this wait would not finish while timeScale is 0.
        yield return new WaitForSeconds(2f);
        CurrentUI.SetActive(false);
        CurLevel += 1;
        PlayerPrefs.SetInt("CurrentLevel", CurLevel);
        SceneManager.LoadScene("10");
    }

    public void ShowRandomAd()
    {
        if (Advertisement.IsReady("video"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("video",options);
            CanShowAd = true;
        }
        else
        {
            CanShowAd = false;
            StartCoroutine(WaitForNextLevel());
        }
    }
    /// <summary>
    /// Every result, failed, skipped or finished, advances the level the same way.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
               
                StartCoroutine(WaitForNextLevel());
                break;
            case ShowResult.Skipped:
                StartCoroutine(WaitForNextLevel());
                break;
            case ShowResult.Finished:
                StartCoroutine(WaitForNextLevel());
                break;
        }
    }
    public void ShowContinueAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleContinue };
            Advertisement.Show("rewardedVideo",options);
        }
        else
        {
            // When the rewarded video is not ready, nothing else happens, so neither continue nor
            // reset follows.
            CanShowAd = false;
        }
    }
    /// <summary>
    /// Only a finished video continues the run; skipped or failed resets it, and either way
    /// AlreadySaw spares the player the next interstitial.
    /// </summary>
    private void HandleContinue(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                GameObject.Find("SceneManager").GetComponent<ScoreManager>().ContinueWithResults();
                break;
            case ShowResult.Skipped:
                GameObject.Find("SceneManager").GetComponent<ScoreManager>().GameReset();
                break;
            case ShowResult.Failed:
                GameObject.Find("SceneManager").GetComponent<ScoreManager>().GameReset();
                break;
        }
        AlreadySaw = true;
    }
    public void NoAdsPurchasing()
    {
        PlayerPrefs.SetInt("NoAdsPurchased", 1);
        NoAdsPurchased = true;
        GameObject.Find("SceneManager").GetComponent<ScoreManager>().Purchase();
    }

}
