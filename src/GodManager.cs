using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Rollshot
{
    /// <summary>
    /// Game manager of the main menu scene, kept across scene loads: the saved progress, the sound
    /// and blood settings, and the flags that scenes hand to each other.
    /// </summary>
    public class GodManager : MonoBehaviour
    {
        public static GodManager _managerInstance;
        public static bool _ISSAMELEVELRELOAD;
        public static bool _ISLEVELMENUNEEDED;
        public static int _NBOFLEVELDEFEATS;

        public PlayerData playerData;
        public bool isIntroActivated = true;
        public bool isEnemyPanelOpen = true;
        public bool isBloodActivated;
        public float MusicVolume;
        public float SFXVolume;

        private string _playerDataFile;

        private void Awake()
        {
            // Only the first manager is kept, a later copy from a menu reload removes itself.
            if (_managerInstance != null)
            {
                Destroy(gameObject);
                return;
            }
            _managerInstance = this;
            DontDestroyOnLoad(gameObject);

            _playerDataFile = System.IO.Path.Combine(Application.persistentDataPath, "playerData.dat");
            if (File.Exists(_playerDataFile))
            {
                playerData = BinarySerialisation.ByteArrayToObject<PlayerData>(File.ReadAllBytes(_playerDataFile));
            }
            else
            {
                // A level's number is its build index, scene 0 being the menu.
                DictBool locks = new DictBool();
                DictInt stars = new DictInt();
                for (int level = 1; level < SceneManager.sceneCountInBuildSettings; level++)
                {
                    locks.Add(level, level == 1);
                    stars.Add(level, 0);
                }
                playerData = new PlayerData();
                playerData._lastPlayedLevelIndex = 1;
                playerData._LevelsLockStatusBytesArray = BinarySerialisation.ObjectToByteArray<DictBool>(locks);
                playerData._LevelsStarsBytesArray = BinarySerialisation.ObjectToByteArray<DictInt>(stars);
                playerData._hasAdsRemover = false;
            }

            MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
            SFXVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
            isBloodActivated = PlayerPrefs.GetInt("IsBloodActivated", 1) != 0;
        }

        public void SavePlayerData(PlayerData p_playerData)
        {
            playerData = p_playerData;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(_playerDataFile, BinarySerialisation.ObjectToByteArray<PlayerData>(playerData));
        }

        public void SavePlayerSoundPref()
        {
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
        }

        /// <summary>
        /// Escapes a text for a mailto query, spaces as %20.
        /// </summary>
        public string GetEscapeURL(string p_text)
        {
            return Uri.EscapeDataString(p_text);
        }
    }
}
