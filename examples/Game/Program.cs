// The host: does Unity's part for Infinite Dungeons. It registers the scenes and prefabs (Scenes),
// loads the first scene, then reads commands from standard input, one a line, and runs frames.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Game
{
    public static class Program
    {
        public static void Main()
        {
            // Setting the working directory to the program's folder makes relative paths used
            // later, such as the module files LaneAssets reads with Assets/Modules/..., resolve
            // the same whatever directory the host was started from.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // Scenes and prefabs are registered before scene 0 loads, and the single Step lets
            // that scene's objects run their first frame before any command is read.
            Scenes.Setup();
            SceneManager.LoadScene(0);
            UnityHost.Step();
            string line;
            // The loop stops at end of input, where ReadLine gives null and Execute is not called,
            // or when Execute returns false after "quit" or a quit request.
            while ((line = Console.ReadLine()) != null && Execute(line))
            {
            }
        }

        /* (Execute) Runs one command line; false once the game quits */
        public static bool Execute(string line)
        {
            // Only spaces separate words, and empty entries are dropped, so "hold   Jump  10"
            // gives exactly three words.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with '#' are skipped as comments,
            // before the quit check below.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            try
            {
                switch (words[0])
                {
                    case "wait":
                        // frames at full speed, paced at real time only while scripts await real time (Task.Delay, HTTP)
                        UnityHost.RunUntil(() => false, Number(words[1]));
                        break;
                    // For "hold Horizontal=1 30", the axis is set to 1, UnityHost.Run gets 30, and
                    // then the axis is set back to 0.
                    case "hold":
                        Feed(words[1], true);
                        UnityHost.Run(Number(words[2]));
                        Feed(words[1], false);
                        break;
                    // The input is down for exactly one Step, so scripts reading it see it in that
                    // frame only.
                    case "press":
                        Feed(words[1], true);
                        UnityHost.Step();
                        Feed(words[1], false);
                        break;
                    // For "click MainMenu PlayGame NetworkTest", the words after the method name
                    // are joined into the argument "NetworkTest". With no such words, the argument
                    // is null.
                    case "click":
                        if (!UnityHost.Click(Find(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null))
                        {
                            Console.WriteLine("No method " + words[2] + " on " + words[1]);
                        }
                        break;
                    // The words after the path are rejoined with single spaces, so runs of spaces
                    // in the typed text collapse to one.
                    case "type":
                        Find(words[1]).GetComponent<Text>().text = string.Join(" ", words.Skip(2));
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        return false;
                    default:
                        Console.WriteLine("Unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
            {
                Console.WriteLine("Cannot run \"" + line.Trim() + "\": " + e.Message);
            }
            // This is checked after every command, including failed ones, so a script that quits
            // during the frames just run ends the loop.
            if (Application.quitRequested)
            {
                Console.WriteLine("Application.Quit");
                return false;
            }
            return true;
        }

        /* (Show) Prints the active scene, the texts and toggles of active UI, in gameplay the player's position, health and
           coins and each patrol's position, and in the character menu the shown character's facing */
        public static void Show()
        {
            Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
            // Texts whose content is empty are left out of the listing.
            foreach (var (obj, text) in UnityHost.Texts().Where(shown => shown.text != ""))
            {
                Console.WriteLine("  " + Path(obj.transform) + ": " + text);
            }
            foreach (Toggle toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
            {
                Console.WriteLine("  " + Path(toggle.transform) + ": " + (toggle.isOn ? "on" : "off"));
            }
            // Outside gameplay there is no object tagged Player, so this line is skipped. The
            // coins come from the PlayerPrefs key, not from a scene object.
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                Console.WriteLine("  Player at " + player.transform.position + ", health " + HealthSystem.health + ", coins " + PlayerPrefs.GetInt("coins"));
            }
            foreach (Assets.Scripts.Patrol patrol in UnityEngine.Object.FindObjectsOfType<Assets.Scripts.Patrol>())
            {
                Console.WriteLine("  " + patrol.name + " at " + patrol.transform.position);
            }
            CharacterMenu characters = UnityEngine.Object.FindObjectOfType<CharacterMenu>();
            if (characters != null)
            {
                // The shown character is the menu's characters entry at currentCharacter, and its
                // forward vector reveals the rotation the menu applies.
                Transform shown = characters.characters[characters.currentCharacter].transform;
                Console.WriteLine("  " + shown.name + " facing " + shown.forward);
            }
        }

        /// <summary>
        /// The name's form picks the input. "Mouse=x,y" must be tested before the generic '=' case,
        /// and "Horizontal=-1" sets the axis to -1 while held and 0 on release. Otherwise a
        /// case-insensitive KeyCode name such as "space" is a key, and anything else is a virtual
        /// button such as "Jump".
        /// </summary>
        static void Feed(string name, bool held)
        {
            int equals = name.IndexOf('=');
            if (name.StartsWith("Mouse="))
            {
                string[] point = name.Substring(equals + 1).Split(',');
                UnityHost.SetMouse(new Vector3(Number(point[0]), Number(point[1]), 0), held);
            }
            else if (equals > 0)
            {
                UnityHost.SetAxis(name.Substring(0, equals), held ? Number(name.Substring(equals + 1)) : 0f);
            }
            else if (Enum.TryParse(name, true, out KeyCode key))
            {
                UnityHost.SetKey(key, held);
            }
            else
            {
                UnityHost.SetButton(name, held);
            }
        }

        /// <summary>
        /// Throwing NullReferenceException with the path lets Execute's filter catch it and print
        /// "no object" plus the path.
        /// </summary>
        static GameObject Find(string path)
        {
            GameObject obj = UnityHost.FindAny(path);
            if (obj == null)
            {
                throw new NullReferenceException("no object " + path);
            }
            return obj;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same in every locale. Text that is not a
        /// number throws FormatException.
        /// </summary>
        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Names are joined root first, e.g. "EnterName/Name", which is the form printed by Show.
        /// </summary>
        static string Path(Transform transform)
        {
            return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
        }
    }
}
