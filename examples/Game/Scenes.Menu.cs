// The host's "Menu" scene setup(s).
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static partial class Scenes
    {
        /* (Intro) Build index 0: the intro video's wait and its background */
        static void Intro()
        {
            // The Wait component gets a separate Background object, not its own.
            Make("Wait").AddComponent<Wait>().background = Make("Background");
        }

        /* (Menu) The main menu and its submenus: save slots, characters, levels, name, video and audio settings */
        static void Menu()
        {
            MainMenu main = Make("MainMenu").AddComponent<MainMenu>();
            SaveSlots(main.gameObject, main.emptyButtons, main.loadButtons);

            CharacterMenu characters = Make("CharacterMenu").AddComponent<CharacterMenu>();
            characters.coinText = Label("Coins", characters.gameObject);
            characters.rotateSpeed = 5f;
            // There is one slot per character prefab, so Prefabs.Register must run before Menu;
            // otherwise characters is null and reading Length throws.
            int count = Prefabs.characters.Length;
            characters.characters = new GameObject[count];
            characters.buyButtons = new GameObject[count];
            characters.texts = new GameObject[count];
            // The three arrays are parallel by index: slot i holds the model, a "Buy 500" button
            // and the name "Character i+1". All of them start inactive.
            for (int i = 0; i < count; i++)
            {
                characters.characters[i] = Make("Character" + (i + 1), characters.gameObject);
                characters.buyButtons[i] = Label("Buy" + (i + 1), characters.gameObject, "Buy 500").gameObject;
                characters.texts[i] = Label("Name" + (i + 1), characters.gameObject, "Character " + (i + 1)).gameObject;
                characters.characters[i].SetActive(false);
                characters.buyButtons[i].SetActive(false);
                characters.texts[i].SetActive(false);
            }

            LevelMenu levels = Make("LevelMenu").AddComponent<LevelMenu>();
            // The ten entries are labeled with the names of the "Challenge Level 1".."Challenge
            // Level 10" scenes.
            levels.levels = new GameObject[10];
            for (int i = 0; i < levels.levels.Length; i++)
            {
                levels.levels[i] = Label("Level" + (i + 1), levels.gameObject, "Challenge Level " + (i + 1)).gameObject;
                levels.levels[i].SetActive(false);
            }

            EnterName enterName = Make("EnterName").AddComponent<EnterName>();
            // The input field is a plain object carrying a Text, so the host's "type
            // EnterName/Name ..." command writes the name straight into it.
            enterName.inputField = Make("Name", enterName.gameObject);
            enterName.inputField.AddComponent<Text>();

            VideoMenu video = Make("VideoMenu").AddComponent<VideoMenu>();
            video.resolutionDropdown = Make("Resolution", video.gameObject).AddComponent<Dropdown>();
            video.fullscreenToggle = Make("Fullscreen", video.gameObject).AddComponent<Toggle>();
            video.graphicDropdown = Make("Graphics", video.gameObject).AddComponent<Dropdown>();

            AudioMenu audio = Make("AudioMenu").AddComponent<AudioMenu>();
            audio.audioMixer = Mixer();
            audio.muteToggle = Make("Mute", audio.gameObject).AddComponent<Toggle>();
            audio.muteToggle.isOn = true;   // as the scene's toggle starts: AudioMenu.Start switches it off unless muted
            audio.musicSlider = Volume("Music", audio.gameObject);
            audio.effectSlider = Volume("Effect", audio.gameObject);

            Make("Player").AddComponent<Player>();
            MainCamera();
        }

        /* (Volume) A volume slider over the mixer's range in dB */
        static Slider Volume(string name, GameObject parent)
        {
            Slider slider = Make(name, parent).AddComponent<Slider>();
            // The slider spans -80 dB, the mixer's lowest level, up to 0 dB, with no boost above
            // unity.
            slider.minValue = -80f;
            slider.maxValue = 0f;
            return slider;
        }

        /* (Loader) The loading screen: its slider and progress text */
        static void Loader()
        {
            // The global:: prefix is needed because Scenes has a method named Loader, which would
            // otherwise hide the type of that name inside this class.
            global::Loader loader = Make("Loader").AddComponent<global::Loader>();
            loader.slider = Make("Slider", loader.gameObject).AddComponent<Slider>();
            loader.progress = Make("Progress", loader.gameObject).AddComponent<Text>();
        }

        /* (Credits) The credits: back to Menu after their time or on Escape */
        static void Credits()
        {
            Make("CreditScene").AddComponent<CreditScene>();
        }
    }
}
