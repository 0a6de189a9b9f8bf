// The engine's part: loads the first scene, runs frames and feeds the devices from standard input.
// One command a line: press NAME | hold NAME | release NAME | axis NAME VALUE | wait SECONDS |
// click NAME | pads NAME, NAME, ...
// NAME is a button or axis name the scripts read ("KeyboardJump1", "Submit") or a KeyCode ("F");
// for click, the name of a button or toggle; for pads, joystick names as the system reports them.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Engine.Reset();
            Scenes.RegisterAll();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
            SceneManager.LoadScene("MainMenu");
            Engine.Step();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2)
                {
                    continue;
                }
                switch (words[0])
                {
                    case "press":
                        Set(words[1], true);
                        Engine.Step();
                        Set(words[1], false);
                        Engine.Step();
                        break;
                    case "hold":
                        Set(words[1], true);
                        break;
                    case "release":
                        Set(words[1], false);
                        break;
                    case "axis":
                        Input.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                        break;
                    case "click":
                        Click(words[1]);
                        break;
                    case "pads":
                        Input.SetJoystickNames(Array.ConvertAll(line.Trim().Substring(4).Split(','), n => n.Trim()));
                        break;
                    case "wait":
                        Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                        PrintPlayers();
                        break;
                    default:
                        Console.WriteLine("unknown command: " + line);
                        break;
                }
            }
        }

        private static void Set(string name, bool held)
        {
            if (Enum.TryParse(name, out KeyCode key))
            {
                Input.SetKey(key, held);
            }
            else
            {
                Input.SetButton(name, held);
            }
        }

        // A mouse click on an active button or toggle: it is selected, then clicked or flipped.
        private static void Click(string name)
        {
            GameObject go = GameObject.Find(name);
            Selectable target = go != null ? go.GetComponent<Selectable>() : null;
            if (target == null || !target.interactable)
            {
                Console.WriteLine((target == null ? "no active button or toggle: " : "not interactable: ") + name);
                return;
            }
            target.Select();
            if (target is Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
            }
            else if (target is Button button)
            {
                button.onClick.Invoke();
            }
            Engine.Step();
        }

        // What the screen shows of each player: number, position, health, held fish, score.
        private static void PrintPlayers()
        {
            FieldInfo health = typeof(PlayerHealth).GetField("currentHealth", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (MovePlayer player in UnityEngine.Object.FindObjectsOfType(typeof(MovePlayer)))
            {
                PlayerHasFishManager fish = player.GetComponent<PlayerHasFishManager>();
                Vector3 p = player.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "player {0}: position ({1:0.00}, {2:0.00}) health {3} fish {4} score {5}",
                    player.controller != null ? player.controller.playerNum : 0, p.x, p.y,
                    health.GetValue(player.GetComponentInChildren<PlayerHealth>()),
                    fish != null && fish.playerHasFish ? fish.fishType.ToString() : "none",
                    player.Score != null ? player.Score.Score : 0));
            }
        }
    }
}
