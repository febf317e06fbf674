// A plain stand-in for the UnityEngine.UI part of the Unity engine, not the engine: only what the
// scripts in src/ call.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f);
        public float fillAmount = 1f;
    }
}
