using System;
using System.IO;
using Rollshot.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rollshot.Tests
{
    /// <summary>
    /// Each test starts the game as the start command does, in a reset world with its own data
    /// folder; the engine's world is static, so tests run one at a time.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataFolder = Directory.CreateTempSubdirectory("rollshot").FullName;

        protected GameTest()
        {
            Restart();
        }

        /// <summary>A new start of the program on the same data folder.</summary>
        protected void Restart()
        {
            GodManager._ISSAMELEVELRELOAD = false;
            GodManager._ISLEVELMENUNEEDED = false;
            GodManager._NBOFLEVELDEFEATS = 0;
            Host.Start(DataFolder);
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(DataFolder, true);
        }

        /// <summary>Loads the level as its button does, and waits out the intro.</summary>
        protected static void PlayLevel(int number)
        {
            SceneManager.LoadScene(number);
            Host.Wait(4f);
        }

        protected static AudioSource Source(string sound)
            => System.Array.Find(UnityEngine.Object.FindObjectOfType<AudioManager>()._sounds, s => s._name == sound)._source;

        protected static GodManager God => GodManager._managerInstance;

        protected static T Get<T>(string name) => Host.Find(name, false).GetComponent<T>();

        /// <summary>The player's position on the board (x, z).</summary>
        protected static Vector3 PlayerSquare
        {
            get
            {
                Vector3 position = GameObject.FindGameObjectWithTag("Player").transform.position;
                return new Vector3(position.x, 0, position.z);
            }
        }

        protected static LevelManager Level => GameObject.FindGameObjectWithTag("LevelContainer").GetComponent<LevelManager>();

        /// <summary>What the game printed while the action ran.</summary>
        protected static string Output(System.Action action)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }
    }
}
