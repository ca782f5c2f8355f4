/*
 * Drives the menu and in-game menus through Play.Command strings (click object, method and
 * argument; press key; wait; hold an axis or mouse value for seconds; type into a field) and
 * checks scene names, active objects, PlayerPrefs, screen, quality and mixer settings. Scene
 * returns the active scene's name, and Active tells whether the object at a Play.Find path is
 * active in the hierarchy. Each test begins with Play.Fresh on the scene it needs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        static string Scene => SceneManager.GetActiveScene().name;

        static bool Active(string path) => Play.Find(path).activeInHierarchy;

        [Fact]
        public void IntroHidesItsBackgroundThenGoesOnAndCreditsReturnToMenu()
        {
            // The background is shown at 0.1 s and hidden by 0.3 s; the Intro is still running at
            // 7.0 s and gives way to Menu by 7.3 s.
            Play.Fresh("Intro");
            UnityHost.Run(0.1f);
            Assert.True(Active("Background"));
            UnityHost.Run(0.2f);
            Assert.False(Active("Background"));
            UnityHost.Run(6.7f);
            Assert.Equal("Intro", Scene);
            UnityHost.Run(0.3f);
            Assert.Equal("Menu", Scene);

            // After the wait the Credits scene is still active and goes back to Menu by itself
            // within 1.1 s; on the second visit Escape returns at once.
            Play.Command("click MainMenu CreditScene", "wait 99");
            Assert.Equal("Credits", Scene);
            Assert.True(UnityHost.RunUntil(() => Scene == "Menu", 1.1f));
            Play.Command("click MainMenu CreditScene", "wait 1", "press Escape");
            Assert.Equal("Menu", Scene);
        }

        [Fact]
        public void PlayGameLoadsThroughTheLoaderShowingProgressAndQuitIsRecorded()
        {
            Play.Fresh("Menu");
            // PlayGame with a challenge scene name sets sceneToLoad and the challenge flag and
            // opens the Loader.
            Play.Command("click MainMenu PlayGame Challenge Level 2", "wait 0.04");
            Assert.Equal("Challenge Level 2", LoadingData.sceneToLoad);
            Assert.True(InGameMenu.isChallengeLevel);
            Assert.Equal("Loader", Scene);
            var shown = new List<(float, string)>();
            // The slider and text are recorded on every step while the Loader is active: three
            // frames, at 0 and "0%", then text starting 33.3, then a slider value of 2/3.
            while (Scene == "Loader")
            {
                shown.Add((Play.Find("Loader/Slider").GetComponent<Slider>().value, Play.Find("Loader/Progress").GetComponent<Text>().text));
                UnityHost.Step();
            }
            Assert.Equal(3, shown.Count);
            Assert.Equal((0f, "0%"), shown[0]);
            Assert.StartsWith("33.3", shown[1].Item2);
            Assert.Equal(2f / 3, shown[2].Item1, 4);
            Assert.Equal("Challenge Level 2", Scene);

            Play.Fresh("Menu");
            // QuitGame is checked through Application.quitRequested instead of ending the run.
            Play.Command("click MainMenu QuitGame");
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void SavedSlotShowsOnLoadButtonsAndLoadGameResumesIt()
        {
            Play.Fresh("Menu");
            // Slot 2 is chosen before playing; SaveGame then stores the scene name under the
            // PlayerPrefs key "2" and shows it on the Load2 button.
            Play.Command("click MainMenu setSaveID 2", "click MainMenu PlayGame InfiniteMode");
            Assert.True(UnityHost.RunUntil(() => Scene == "InfiniteMode", 1));
            Play.Command("press Escape", "click InGameMenu SaveGame", "wait 0.02");
            Assert.Equal("InfiniteMode", PlayerPrefs.GetString("2"));
            Assert.Equal("InfiniteMode", Play.Find("InGameMenu/Slots/Load2/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            Play.Command("click InGameMenu ReturnToMain");
            Assert.True(UnityHost.RunUntil(() => Scene == "Menu", 1));
            // One step after Menu loads, the slot buttons show the saved data: slot 2 shows its
            // load button, unsaved slot 1 its empty one.
            UnityHost.Step();
            Assert.False(Active("MainMenu/Slots/Empty2"));
            Assert.Equal("InfiniteMode", Play.Find("MainMenu/Slots/Load2/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(Active("MainMenu/Slots/Empty1"));
            Play.Command("click MainMenu LoadGame 2");
            Assert.True(UnityHost.RunUntil(() => Scene == "InfiniteMode", 1));
        }

        [Fact]
        public void EmptySlotStartsChallengeLevelOne()
        {
            Play.Fresh("Menu");
            // LoadGame on empty slot 3 sets saveID to 3 and starts Challenge Level 1.
            Play.Command("click MainMenu LoadGame 3");
            Assert.Equal(3, SaveID.saveID);
            Assert.True(UnityHost.RunUntil(() => Scene == "Challenge Level 1", 1));
        }

        [Fact]
        public void PlayerRecordRoundTripsThroughItsFile()
        {
            Play.Fresh("Menu");
            Player player = Play.Find("Player").GetComponent<Player>();
            (player.level, player.character, player.health) = (4, 2, 1);
            Play.Command("click Player SavePlayer");
            Assert.True(File.Exists(Application.persistentDataPath + "/player.nec"));
            (player.level, player.character, player.health) = (0, 0, 0);
            Play.Command("click Player LoadPlayer");
            Assert.Equal((4, 2, 1), (player.level, player.character, player.health));
        }

        [Fact]
        public void MissingPlayerFileLogsAnError()
        {
            Play.Fresh("Menu");
            Play.Command("click Player LoadPlayer");
            // A missing file logs an error line without an exception.
            Assert.Contains(Play.Log, line => line.StartsWith("Error: No save file in"));
            Assert.DoesNotContain(Play.Log, line => line.Contains("Exception"));
        }

        [Fact]
        public void CharacterMenuBrowsesBuysForFiveHundredAndRotatesOnDrag()
        {
            Play.Fresh("Menu");
            UnityHost.Step();
            Assert.True(Active("CharacterMenu/Character1"));
            Assert.False(Active("CharacterMenu/Buy1"));
            // Previous from Character 1 wraps to Character 7, which is not owned, so the stored
            // choice stays 0; the default of -2 would show the key missing.
            Play.Command("click CharacterMenu PreviousCharacter");   // Character 7, not bought: Character 1 stays selected
            Assert.Equal(0, PlayerPrefs.GetInt("currentCharacter", -2));
            // Two Next clicks reach Character 2; buying it without coins fails, so charArray still
            // marks only the first of seven characters owned and the choice stays 0.
            Play.Command("click CharacterMenu NextCharacter", "click CharacterMenu NextCharacter", "click CharacterMenu purchase", "wait 0.02");
            Assert.False(Active("CharacterMenu/Character1"));
            Assert.True(Active("CharacterMenu/Character2") && Active("CharacterMenu/Name2") && Active("CharacterMenu/Buy2"));
            Assert.Equal("1000000", PlayerPrefs.GetString("charArray"));
            Assert.Equal(0, PlayerPrefs.GetInt("currentCharacter"));

            // With 600 coins the price of 500 leaves 100, the second character is marked owned and
            // becomes the current one.
            PlayerPrefs.SetInt("coins", 600);
            Play.Command("click CharacterMenu purchase", "wait 0.02");
            Assert.Equal("100 X ", Play.Find("CharacterMenu/Coins").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.False(Active("CharacterMenu/Buy2"));
            Assert.Equal("1100000", PlayerPrefs.GetString("charArray"));
            Assert.Equal(1, PlayerPrefs.GetInt("currentCharacter"));

            // Paging away and back leaves the owned Character 2 selected.
            Play.Command("click CharacterMenu PreviousCharacter", "click CharacterMenu NextCharacter");
            Assert.Equal(1, PlayerPrefs.GetInt("currentCharacter"));
            Transform shown = Play.Find("CharacterMenu/Character2").transform;
            // Holding the mouse at x = 100 turns the model to face left and at x = 1800 to face
            // right.
            Play.Command("hold Mouse=100,100 0.5");
            float towardsLeft = shown.forward.x;
            Play.Command("hold Mouse=1800,100 0.5");
            Assert.True(towardsLeft < 0 && shown.forward.x > 0);
        }

        [Fact]
        public void LevelMenuCyclesAndStoresCurrentLevel()
        {
            Play.Fresh("Menu");
            // NextLevel stores index 1 for Level2; two Previous clicks go from Level2 past Level1
            // and wrap to Level10, index 9.
            Play.Command("click LevelMenu NextLevel");
            Assert.False(Active("LevelMenu/Level1"));
            Assert.True(Active("LevelMenu/Level2"));
            Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
            Play.Command("click LevelMenu PreviousLevel", "click LevelMenu PreviousLevel");
            Assert.True(Active("LevelMenu/Level10"));
            Assert.Equal(9, PlayerPrefs.GetInt("currentLevel"));
        }

        [Fact]
        public void EnterNameStoresTypedNameAndKeepsItForEmptyInput()
        {
            Play.Fresh("Menu");
            Play.Command("type EnterName/Name Ann", "click EnterName storeName");
            Assert.Equal("Ann", PlayerPrefs.GetString("Username"));
            // Storing an empty name leaves the saved Ann in place.
            Play.Command("type EnterName/Name", "click EnterName storeName");
            Assert.Equal("Ann", PlayerPrefs.GetString("Username"));
        }

        [Fact]
        public void SettingsApplyToScreenQualityAndMixerAndSoundsPlayByName()
        {
            Play.Fresh("Menu");
            UnityHost.Step();
            Dropdown resolutions = Play.Find("VideoMenu/Resolution").GetComponent<Dropdown>();
            // Three resolutions are offered with index 1, 1920x1080, selected and fullscreen on.
            Assert.Equal(new[] { "1280x720", "1920x1080", "2560x1440" }, resolutions.options.ConvertAll(o => o.text));
            Assert.Equal(1, resolutions.value);
            Assert.True(Play.Find("VideoMenu/Fullscreen").GetComponent<Toggle>().isOn);
            Play.Command("click VideoMenu SetResolution 0", "click VideoMenu SetFullscreen false", "click VideoMenu SetQuality 1");
            Assert.Equal((1280, 720, false, 1), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));

            AudioMixer mixer = Play.Find("AudioMenu").GetComponent<AudioMenu>().audioMixer;
            // Mute puts masterVolume at -80 while music and effect volume keep their own settings.
            Play.Command("click AudioMenu SetMusicVolume -20", "click AudioMenu SetEffectVolume -10", "click AudioMenu SetMute true");
            mixer.GetFloat("musicVolume", out float music);
            mixer.GetFloat("effectVolume", out float effect);
            mixer.GetFloat("masterVolume", out float master);
            Assert.Equal((-20f, -10f, -80f), (music, effect, master));
            // back in the menu from a level, still muted: the toggle shows it
            Play.Command("click MainMenu PlayGame Challenge Level 1", "wait 0.1", "click InGameMenu ReturnToMain", "wait 0.1");
            Assert.Equal("Menu", Scene);
            Assert.True(Play.Find("AudioMenu/Mute").GetComponent<Toggle>().isOn);
            Play.Command("click AudioMenu SetMute false");
            mixer.GetFloat("masterVolume", out master);
            Assert.Equal(0f, master);

            Play.Fresh("InfiniteMode");
            // AudioManager starts and stops a sound by its name.
            Play.Command("click AudioManager Play Jump");
            Assert.True(AudioManager.instance.Get("Jump").source.isPlaying);
            Play.Command("click AudioManager Stop Jump");
            Assert.False(AudioManager.instance.Get("Jump").source.isPlaying);
        }

        [Fact]
        public void PauseStopsTimeResumeRestoresRestartReloadsOutsideChallengesAndReturnGoesToMenu()
        {
            Play.Fresh("InfiniteMode");
            // Up to 10 s is allowed for the maze to load before the UI shows.
            Assert.True(UnityHost.RunUntil(() => Active("Canvas/UI"), 10));
            Play.Command("press Escape");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Active("InGameMenu/PauseMenu") && !Active("Canvas/UI"));
            Play.Command("click InGameMenu Resume");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(!Active("InGameMenu/PauseMenu") && Active("Canvas/UI"));
            // Restart outside a challenge level reloads InfiniteMode, so it is loaded twice, and
            // timeScale is 1 again.
            Play.Command("press Escape", "click InGameMenu Restart", "wait 0.02");
            Assert.Equal(2, Play.Log.FindAll(l => l == "Scene loaded: InfiniteMode").Count);
            Assert.Equal(1f, Time.timeScale);

            Play.Fresh("Challenge Level 1");
            // Inside a challenge level Restart does not reload, so the level is loaded only once;
            // QuitGame records a quit, and ReturnToMain goes to Menu through the Loader.
            Play.Command("press Escape", "click InGameMenu Restart", "wait 0.02");
            Assert.Single(Play.Log, l => l == "Scene loaded: Challenge Level 1");
            Play.Command("click InGameMenu QuitGame", "click InGameMenu ReturnToMain");
            Assert.True(Application.quitRequested);
            Assert.True(UnityHost.RunUntil(() => Scene == "Menu", 1));
            Assert.Contains("Scene loaded: Loader", Play.Log);

            // a maze played after a challenge level restarts
            Play.Command("click MainMenu PlayGame InfiniteMode");
            Assert.True(UnityHost.RunUntil(() => Scene == "InfiniteMode", 10));
            Play.Command("press Escape", "click InGameMenu Restart", "wait 0.02");
            Assert.Equal(2, Play.Log.FindAll(l => l == "Scene loaded: InfiniteMode").Count);
        }
    }
}
