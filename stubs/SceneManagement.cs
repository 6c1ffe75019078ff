// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.UI: only the members that src/ and host/ call.
// SceneManager.builders is host-facing: the host registers each scene's builder there.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new();
        static string active, pending;
        internal static bool loading;

        public static void LoadScene(string name) => pending = name;
        public static Scene GetActiveScene() => new Scene { name = active };

        // The old objects go, the builder makes the new ones, then each active object gets Awake and OnEnable.
        internal static void LoadPending()
        {
            if (pending == null) return;
            active = pending;
            pending = null;
            loading = true;
            foreach (GameObject g in GameObject.all.ToList())
                if (!g.keep && g.transform.parent is null) g.DestroyNow();
            builders[active]();
            loading = false;
            foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
                if (b.gameObject.activeInHierarchy) b.Wake(false);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}
