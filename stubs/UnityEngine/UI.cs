// Stand-in for the Unity engine, not the engine itself: the UI components, scene loading, and the
// namespaces that the scripts only name with `using`.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame the scene's objects go and scene index is built.</summary>
        public static AsyncOperation LoadSceneAsync(int index)
        {
            Engine.pendingScene = index;
            return new AsyncOperation { done = () => Engine.pendingScene != index };
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component { }
}

namespace Unity.Jobs
{
    public interface IJob { }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None }
}
