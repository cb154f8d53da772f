// Stand-in for the Unity engine's UI Text: the engine loop draws the active ones on the console.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
