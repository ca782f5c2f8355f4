// The host's scenes in build order, and the objects every gameplay scene holds.
// Each scene holds only what its scripts look up or are wired to; art is a blank placeholder.
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace Game
{
    public static partial class Scenes
    {
        /* (Setup) Registers the prefabs, the Addressables keys and the scenes in build order; scene changes are logged */
        public static void Setup()
        {
            mixer = null;
            Prefabs.Register();
            MazeAssets();
            LaneAssets();
            UnityHost.AddScene("Intro", Intro);
            UnityHost.AddScene("Menu", Menu);
            UnityHost.AddScene("Loader", Loader);
            UnityHost.AddScene("InfiniteMode", InfiniteMode);
            UnityHost.AddScene("NewInfiniteMode", NewInfiniteMode);
            for (int i = 1; i <= 10; i++)
            {
                int level = i;
                UnityHost.AddScene("Challenge Level " + level, () => Challenge(level));
            }
            UnityHost.AddScene("Credits", Credits);
            UnityHost.AddScene("NetworkTest", Network);
            SceneManager.sceneLoaded += (scene, mode) => UnityHost.Log("Scene loaded: " + scene.name);
            SceneManager.sceneUnloaded += scene => UnityHost.Log("Scene unloaded: " + scene.name);
        }

        /* (Make) A scene object, or a child of parent */
        public static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
        {
            GameObject obj = new GameObject(name);
            obj.tag = tag;
            if (parent != null)
            {
                obj.transform.SetParent(parent.transform, false);
            }
            return obj;
        }

        /* (Label) A UI text */
        public static TextMeshProUGUI Label(string name, GameObject parent, string text = "")
        {
            TextMeshProUGUI label = Make(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /* (Box) A box collider: center and size in the object's space */
        public static BoxCollider Box(GameObject obj, Vector3 center, Vector3 size, bool trigger = false)
        {
            BoxCollider box = obj.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        /* (Camera) "Main Camera": the camera that Camera.main finds and the Cinemachine brain the player asks for its view */
        public static void MainCamera()
        {
            GameObject camera = Make("Main Camera", null, "MainCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CinemachineBrain>();
            camera.transform.position = new Vector3(0, 3, -6);
        }

        /* (Gameplay) What every gameplay scene holds: the canvas (Die/DieMenu, UI/Health), the in-game menu with its
           panels and load buttons, the audio manager, the camera brain and the score system. Returns the canvas. */
        public static GameObject Gameplay(string canvasName = "Canvas")
        {
            GameObject canvas = Make(canvasName);
            GameObject dieMenu = Make("DieMenu", Make("Die", canvas));
            GameObject ui = Make("UI", canvas);
            Label("Health", ui, "X 4");

            InGameMenu menu = Make("InGameMenu").AddComponent<InGameMenu>();
            menu.pauseMenuUI = Make("PauseMenu", menu.gameObject);
            menu.backGround = Make("Background", menu.gameObject);
            menu.pauseMenuUI.SetActive(false);
            menu.backGround.SetActive(false);
            menu.gameUI = ui;
            menu.continueMenu = Make("ContinueMenu", menu.gameObject);
            menu.dieMenu = Make("DieMenu", menu.gameObject);
            SaveSlots(menu.gameObject, menu.emptyButtons, menu.loadButtons);

            Audio();
            MainCamera();
            Make("ScoreSystem").AddComponent<ScoreSystem>();
            Scores(menu.continueMenu);
            if (canvasName == "Canvas")
            {
                Scores(dieMenu);   // a death is scored in the infinite modes only
            }
            dieMenu.SetActive(false);
            return canvas;
        }

        /* (InfiniteGameplay) Gameplay with the time and score on the canvas, both hidden until the level stands,
           and the inactive "Timer" object. Returns the canvas. */
        public static GameObject InfiniteGameplay(out GameObject timer)
        {
            GameObject canvas = Gameplay();
            UI ui = canvas.transform.GetChild(1).gameObject.AddComponent<UI>();
            ui.timeText = Label("Time", ui.gameObject, "0:00");
            ui.scoreText = Label("Score", ui.gameObject, "0");
            ui.scoreSystem = Object.FindObjectOfType<ScoreSystem>();
            canvas.SetActive(false);
            timer = Make("Timer");
            timer.AddComponent<Timer>();
            timer.SetActive(false);
            return canvas;
        }

        /* (SaveSlots) Empty and load buttons for save slots 1-3; a load button shows its slot's scene */
        public static void SaveSlots(GameObject parent, GameObject[] emptyButtons, GameObject[] loadButtons)
        {
            GameObject slots = Make("Slots", parent);
            for (int i = 0; i < 3; i++)
            {
                emptyButtons[i] = Make("Empty" + (i + 1), slots);
                loadButtons[i] = Make("Load" + (i + 1), slots);
                Label("Text", loadButtons[i]);
                loadButtons[i].SetActive(false);
            }
        }

        /* (Audio) The AudioManager with every sound the scripts play, routed to the mixer's "Effect" group */
        public static void Audio()
        {
            AudioManager audio = Make("AudioManager").AddComponent<AudioManager>();
            audio.audioMixer = Mixer();
            string[] names = { "Collect", "DieEnemy", "DieFemale", "DieMale", "HurtFemale", "HurtMale", "Jump", "PowerUp", "Run", "Win" };
            audio.sounds = new Sound[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                audio.sounds[i] = new Sound
                {
                    name = names[i],
                    clip = AudioClip.Create(names[i], 44100, 1, 44100, false),
                    volume = 1f,
                    pitch = 1f,
                    loop = names[i] == "Run"
                };
            }
        }

        // the game's mixer asset, shared by the menus and the gameplay scenes
        static AudioMixer mixer;

        /* (Mixer) The game's mixer: master, music and effect volumes exposed */
        public static AudioMixer Mixer()
        {
            if (mixer == null)
            {
                mixer = new AudioMixer("Main");
                mixer.AddGroup("Music");
                mixer.AddGroup("Effect");
                mixer.Expose("masterVolume", 0f);
                mixer.Expose("musicVolume", 0f);
                mixer.Expose("effectVolume", 0f);
            }
            return mixer;
        }
    }
}
