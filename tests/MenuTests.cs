/*
 * Exercises the main menu scene: Play and the level it remembers, options saved across restarts,
 * the shop and bug report, the paged level selector, and the AudioManager, which plays its sources
 * by name. Tests begin by clicking menu buttons, so they rely on the menu being the scene loaded
 * at start.
 */
using Rollshot.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Rollshot.Tests
{
    public class MenuTests : GameTest
    {
        [Fact]
        public void PlayLoadsTheLastPlayedLevel()
        {
            Assert.True(Source("menuSoundtrack").isPlaying);
            Host.Click("Play");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

            // Leaving level 3 for the level menu records it, so Play is then expected to load
            // scene 3.
            SceneManager.LoadScene(3);
            Host.Wait(0.1f);
            Level.GoToLevelMenu();
            Host.Wait(0.1f);
            Host.Click("CloseLevels");
            Host.Click("Play");
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        }

        [Fact]
        public void OptionsVolumesAndBloodAreSavedForTheNextStart()
        {
            Host.Click("Options");
            // Options hides Play until the panel is closed.
            Assert.Null(Host.Find("Play", true));
            Host.Set("MusicSlider", 0.5f);
            Host.Set("SFXSlider", 0.25f);
            Host.Click("BloodBtn");
            Assert.Equal("emptyCheck", Get<Image>("BloodBtn").sprite.name);
            Host.Click("CloseOptions");
            Assert.Equal(0.5f, Source("menuSoundtrack").volume, 3);
            Assert.NotNull(Host.Find("Play", true));

            // After Restart the music volume, SFX slider and blood flag come back from storage.
            // Clicking blood again turns it on and shows fullCheck.
            Restart();
            Assert.Equal(0.5f, Source("menuSoundtrack").volume, 3);
            Assert.False(God.isBloodActivated);
            Host.Click("Options");
            Assert.Equal(0.25f, Get<Slider>("SFXSlider").value, 3);
            Assert.Equal("emptyCheck", Get<Image>("BloodBtn").sprite.name);
            Host.Click("BloodBtn");
            Assert.True(God.isBloodActivated);
            Assert.Equal("fullCheck", Get<Image>("BloodBtn").sprite.name);
        }

        [Fact]
        public void ShopAndBugReport()
        {
            Host.Click("Shop");
            Assert.NotNull(Host.Find("ShopPane", true));
            Assert.Null(Host.Find("Levels", true));
            Host.Click("CloseShop");
            Assert.NotNull(Host.Find("Levels", true));

            Host.Click("Options");
            string output = Output(() => Host.Click("BugReport"));
            // The whole output must equal one OpenURL line. CRLF is folded to LF first, so the
            // newline style does not affect the check.
            Assert.Equal("OpenURL: mailto:support@gamestudio.example?subject=%5BBug%20Report%5D%20-%20RollShot&body=Hi%20Rollshot%27s%20developpers%21%20%0D%0A%0A%20%5BEnter%20details%20of%20the%20problem%20or%20bug%20and%20how%20to%20reproduce%20it%20here%5D\n", output.Replace("\r\n", "\n"));
        }

        [Fact]
        public void LevelSelectionShowsLocksAndLoadsAnUnlockedLevel()
        {
            Host.Click("Levels");
            Assert.True(Get<Button>("1").interactable);
            // Level 1 is open with an empty first star, level 2 is locked with the lockedLevel
            // sprite, and level 3's first child is hidden.
            Assert.Equal("emptyStar", Host.Find("1", false).transform.GetChild(0).GetComponent<RawImage>().texture.name);
            Assert.False(Get<Button>("2").interactable);
            Assert.Equal("lockedLevel", Get<Image>("2").sprite.name);
            Assert.False(Host.Find("3", false).transform.GetChild(0).gameObject.activeSelf);

            // Clicking the locked level keeps scene 0.
            Host.Click("2");
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
            Host.Click("1");
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Host.Wait(1f);
            // The menu soundtrack is expected to have stopped one second into level 1.
            Assert.False(Source("menuSoundtrack").isPlaying);
        }

        [Fact]
        public void ArrowsTurnThePagesOfLevels()
        {
            Host.Click("Levels");
            Assert.False(Get<Button>("LeftArrow").interactable);
            Host.Click("RightArrow");
            // The level buttons are disabled while the page slides. After 0.5 s the pane rests at
            // x -600, buttons are live again, the page dots are swapped and only the arrow
            // pointing back is enabled.
            Assert.False(Get<Button>("1").interactable);
            Host.Wait(0.5f);
            Assert.Equal(-600f, Host.Find("BtnPane", true).transform.position.x, 3);
            Assert.True(Get<Button>("1").interactable);
            Assert.Equal("emptyPage", Get<RawImage>("Page1").texture.name);
            Assert.Equal("fullPage", Get<RawImage>("Page2").texture.name);
            Assert.True(Get<Button>("LeftArrow").interactable);
            Assert.False(Get<Button>("RightArrow").interactable);

            Host.Click("LeftArrow");
            Host.Wait(0.5f);
            Assert.Equal(0f, Host.Find("BtnPane", true).transform.position.x, 3);
            Assert.Equal("fullPage", Get<RawImage>("Page1").texture.name);
        }

        [Fact]
        public void SoundsArePlayedByNameAtTheirVolume()
        {
            AudioManager audio = Object.FindObjectOfType<AudioManager>();
            Assert.True(Source("menuSoundtrack").loop);
            Assert.False(Source("btnClose").loop);
            // An unknown sound name is reported in the output, not thrown.
            Assert.Contains("nowhere", Output(() => audio.Play("nowhere")));

            God.SFXVolume = 0.5f;
            audio.PlayWithDelay("btnClose", 1f);
            // The delayed play takes the SFX volume set on God at once, but 0.5 s into the 1 s
            // delay the clip has not advanced.
            Assert.Equal(0.5f, Source("btnClose").volume, 3);
            Host.Wait(0.5f);
            Assert.Equal(0f, Source("btnClose").time);
            audio.FadeOutSound("menuSoundtrack", 1f);
            Host.Wait(0.5f);
            // Fading over 1 s is about halfway at 0.5 s, with volume 0.5 to one decimal, and the
            // source has stopped by 1.1 s.
            Assert.Equal(0.5f, Source("menuSoundtrack").volume, 1);
            Host.Wait(0.6f);
            Assert.False(Source("menuSoundtrack").isPlaying);
            audio.UnPause("menuSoundtrack");
            Assert.True(Source("menuSoundtrack").isPlaying);
            // UnPause restores the full volume of 1.
            Assert.Equal(1f, Source("menuSoundtrack").volume);
            audio.Stop("menuSoundtrack");
            Assert.False(Source("menuSoundtrack").isPlaying);
        }
    }
}
