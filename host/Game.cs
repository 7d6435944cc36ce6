// Starts the game as Unity's player would: a fresh engine, the save folder, the assets, the
// Model object and the registered scenes, then the first scene.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Game
    {
        public static Content Start(string dataDir, string firstScene = Scenes.Preload)
        {
            Engine.Reset();
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = dataDir;
            Content content = null;
            Engine.Build(() =>
            {
                content = new Content();
                Scenes.MakeModel(content);
            });
            Scenes.Register(content);
            SceneManager.LoadScene(firstScene);
            Engine.Frame();
            return content;
        }
    }
}
