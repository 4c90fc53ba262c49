// Stand-in for Unity's UI and scene manager: the members the game and the example call.
using System;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene builders that the host registers, by build index.
        public static Action[] buildScenes;

        public static void LoadScene(int sceneBuildIndex)
        {
            PlayerLoop.destroyed.AddRange(PlayerLoop.scene);
            PlayerLoop.Flush();
            buildScenes[sceneBuildIndex]();
        }
    }
}
