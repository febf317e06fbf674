/*
 * Drives a mute button: the volume and icon tint follow the Muted flag kept on the persistent
 * LevelsManager, so the choice survives scene loads. Start applies the stored state and Muting
 * flips it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Mute : MonoBehaviour
{
    public AudioSource source;
    public Image img;
    public bool Muted;
    public LevelsManager lvlmang;
    public void Start()
    {
        lvlmang = GameObject.Find("LevelManager").GetComponent<LevelsManager>();
        if (lvlmang.Muted)
        {
            MuteNow();
        }
        else
        {
            HearNow();
        }
    }
    public void Muting()
    {
        if (lvlmang.Muted)
        {
            HearNow();
            lvlmang.Muted = false;
        }
        else
        {
            MuteNow();
            lvlmang.Muted = true;
        }
    }
    /// <summary>
    /// MuteNow and HearNow leave the flag alone; only Muting updates it.
    /// </summary>
    public void MuteNow()
    {
            source.volume = 0;
            img.color = new Color(0f, .2113098f, 0.2924528f);
    }
    public void HearNow()
    {
        source.volume = 1f;
        img.color = new Color(0.2039216f, 0.6941177f, 0.8823529f);
    }
 
}
