// Stand-in for Unity's UI parts (UnityEngine.UI) and scene loading (UnityEngine.SceneManagement): the
// members that the game scripts call. Nothing is drawn; the values are kept for the host to read.
using System.Linq;

namespace UnityEngine.UI {
    public class Image : Component {
        public Sprite sprite { get; set; }
    }

    public class Text : Component {
        public string text { get; set; } = "";
    }

    public class CanvasScaler : Component {
        public Vector2 referenceResolution { get; set; }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
        public GameObject[] GetRootGameObjects() => Engine.roots.Where(g => !g.kept).ToArray();
    }

    public static class SceneManager {
        internal static string active;

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
