/*
 * Drives the main menu: Start reads the last played level from GodManager, may open the level list
 * at once, finds the two volume sliders inside the options pane and starts the menu music. Each
 * open method shows one pane and hides the play, levels and options buttons, and the close methods
 * undo that. Opening options copies GodManager's volumes into the sliders and the blood setting
 * into the check button sprite. Closing writes the slider values back and saves them. The sliders
 * are only looked up in Start, so the options methods rely on Start having run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Rollshot
{
    public class MainMenuManager : MonoBehaviour
    {

        public GameObject _playBtn, _levelsBtn, _optionsBtn;
        public Button _shopBtn;
        public GameObject _levelSelectionPane, _optionsPane, _shopPane;
        public Sprite _emptyChekBtnSprite, _fullChekBtnSprite;

        private Slider musicSlider, SFXSlider;

        /// <summary>
        /// Scene build index loaded by the play button; it is 1 until Start overwrites it from the
        /// saved player data.
        /// </summary>
        private int _lastPlayedLevelIndex = 1;

        private void Start()
        {
            _lastPlayedLevelIndex = GodManager._managerInstance.playerData._lastPlayedLevelIndex;
            // One-shot flag: clearing it after use means a later return to the menu shows the main
            // buttons instead of the level list.
            if (GodManager._ISLEVELMENUNEEDED)
            {
                OpenLevelsMenu();
                GodManager._ISLEVELMENUNEEDED = false;
            }
            // Only direct children of the options pane are matched by name, and the Slider may sit
            // deeper under that child, hence GetComponentInChildren; a missing child leaves the
            // field null.
            foreach (Transform child in _optionsPane.transform)
            {
                if (child.name == "MusicSlider")
                    musicSlider = child.gameObject.GetComponentInChildren<Slider>();
                if (child.name == "SFXSlider")
                    SFXSlider = child.gameObject.GetComponentInChildren<Slider>();
            }
            FindObjectOfType<AudioManager>().Play("menuSoundtrack");
        }

        public void OpenShop()
        {
            FindObjectOfType<AudioManager>().Play("shopBtnOpen");
            _shopPane.SetActive(true);
            _playBtn.SetActive(false);
            _levelsBtn.SetActive(false);
            _optionsBtn.SetActive(false);
        }

        public void HandlePlayBtn()
        {
            FindObjectOfType<AudioManager>().Play("mainMenuBtn");
            FindObjectOfType<AudioManager>().FadeOutSound("menuSoundtrack", 1f);
            // The fade is requested just before the load, and LoadScene replaces the menu with the
            // scene at that build index.
            SceneManager.LoadScene(_lastPlayedLevelIndex);
        }

        public void OpenLevelsMenu()
        {
            FindObjectOfType<AudioManager>().Play("mainMenuBtn");
            _levelSelectionPane.SetActive(true);
            _playBtn.SetActive(false);
            _levelsBtn.SetActive(false);
            _optionsBtn.SetActive(false);
        }

        public void CloseLevelsMenu()
        {
            FindObjectOfType<AudioManager>().Play("btnClose");
            _playBtn.SetActive(true);
            _levelsBtn.SetActive(true);
            _optionsBtn.SetActive(true);
            _levelSelectionPane.SetActive(false);
        }

        public void OpenOptionsMenu()
        {
            FindObjectOfType<AudioManager>().Play("optionBtnOpen");
            // The sliders are reloaded from GodManager each time the pane opens, so they always
            // start from the stored values.
            musicSlider.value = GodManager._managerInstance.MusicVolume;
            SFXSlider.value = GodManager._managerInstance.SFXVolume;
            _optionsPane.SetActive(true);
            _playBtn.SetActive(false);
            _levelsBtn.SetActive(false);
            foreach (Transform child in _optionsPane.transform)
            {
                if (child.gameObject.name == "BloodBtn")
                {
                    if (GodManager._managerInstance.isBloodActivated)
                        child.GetComponent<Image>().sprite = _fullChekBtnSprite;
                    else
                        child.GetComponent<Image>().sprite = _emptyChekBtnSprite;
                }
            }
            _optionsBtn.SetActive(false);
        }

        public void CloseOptionsMenu()
        {
            FindObjectOfType<AudioManager>().Play("btnClose");
            // Order matters: the slider values go into GodManager first, then they are saved, and
            // only then is the playing soundtrack's volume changed to match.
            GodManager._managerInstance.MusicVolume = musicSlider.value;
            GodManager._managerInstance.SFXVolume = SFXSlider.value;
            GodManager._managerInstance.SavePlayerSoundPref();
            FindObjectOfType<AudioManager>().ChangeMusicVolume("menuSoundtrack");
            _playBtn.SetActive(true);
            _levelsBtn.SetActive(true);
            _optionsBtn.SetActive(true);
            _optionsPane.SetActive(false);
        }

        public void BugReport()
        {
            FindObjectOfType<AudioManager>().Play("bugReportBtn");
            string email = "support@gamestudio.example";
            string subject = GodManager._managerInstance.GetEscapeURL("[Bug Report] - RollShot");
            // Subject and body are escaped before being joined into the mailto link so that spaces
            // and line breaks survive in the URL.
            string body = GodManager._managerInstance.GetEscapeURL("Hi Rollshot's developpers! \r\n\n [Enter details of the problem or bug and how to reproduce it here]");
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        public void HandleBloodBtn()
        {
            FindObjectOfType<AudioManager>().Play("bloodBtn");
            // Toggles the setting. The clicked button, taken from the EventSystem's current
            // selection, gets the sprite for the new state, and PlayerPrefs stores 1 or 0 under
            // IsBloodActivated.
            if (GodManager._managerInstance.isBloodActivated)
            {
                GameObject chekBtn = EventSystem.current.currentSelectedGameObject;
                chekBtn.GetComponent<Image>().sprite = _emptyChekBtnSprite;
                GodManager._managerInstance.isBloodActivated = false;
                PlayerPrefs.SetInt("IsBloodActivated", 0);
            }
            else
            {
                GameObject chekBtn = EventSystem.current.currentSelectedGameObject;
                chekBtn.GetComponent<Image>().sprite = _fullChekBtnSprite;
                GodManager._managerInstance.isBloodActivated = true;
                PlayerPrefs.SetInt("IsBloodActivated", 1);
            }
        }
    }
}
