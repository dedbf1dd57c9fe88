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

        protected static T Get<T>(string name) => Host.Find(name, false).GetComponent<T>();

        protected static Vector3 PlayerPosition => GameObject.FindGameObjectWithTag("Player").transform.position;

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
