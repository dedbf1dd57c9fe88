using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Rollshot.Example
{
    /// <summary>
    /// The engine's host part: loads scene 0, runs frames and turns commands into touches and
    /// clicks. The tests drive the game through the same helpers.
    /// </summary>
    public static class Host
    {
        /// <summary>Seconds a frame.</summary>
        public const float FrameTime = 0.02f;

        static GameObject pressed;

        /// <summary>A fresh world with the scenes registered and the menu loaded.</summary>
        public static void Start(string dataFolder = null)
        {
            Engine.Reset();
            if (dataFolder != null) Engine.SetDataPath(dataFolder);
            Scenes.Register();
            SceneManager.LoadScene(0);
            Wait(0.1f);
        }

        public static void Wait(float seconds)
        {
            for (int frame = 0; frame < Math.Ceiling(seconds / FrameTime - 0.001); frame++) Engine.Step(FrameTime);
        }

        static void Frame(params Touch[] touches)
        {
            Engine.SetTouches(touches);
            Engine.Step(FrameTime);
            Engine.SetTouches();
        }

        static Touch Finger(int id, float x, float y, TouchPhase phase, float dx = 0, float dy = 0)
            => new Touch { fingerId = id, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), phase = phase };

        /// <summary>One finger: Began, Moved 200 px, Ended, then the time of a move.</summary>
        public static void Swipe(string direction)
        {
            float dx = direction == "right" ? 200 : direction == "left" ? -200 : 0;
            float dy = direction == "up" ? 200 : direction == "down" ? -200 : 0;
            if (dx == 0 && dy == 0) throw new ArgumentException("swipe left|right|up|down");
            Frame(Finger(0, 500, 500, TouchPhase.Began));
            Frame(Finger(0, 500 + dx, 500 + dy, TouchPhase.Moved, dx, dy));
            Frame(Finger(0, 500 + dx, 500 + dy, TouchPhase.Ended));
            Wait(0.4f);
        }

        /// <summary>One finger down and up in place, then the time of an attack.</summary>
        public static void Tap()
        {
            Frame(Finger(0, 500, 500, TouchPhase.Began));
            Frame(Finger(0, 500, 500, TouchPhase.Ended));
            Wait(0.4f);
        }

        /// <summary>Two fingers moving apart (in) or together (out) by 60 px a frame.</summary>
        public static void Pinch(string direction)
        {
            float step = direction == "in" ? 30 : direction == "out" ? -30 : throw new ArgumentException("pinch in|out");
            for (int frame = 1; frame <= 5; frame++)
            {
                float spread = (step > 0 ? 100 : 250) + step * frame;
                Frame(Finger(0, 500 - spread, 500, TouchPhase.Moved, -step), Finger(1, 500 + spread, 500, TouchPhase.Moved, step));
            }
            Wait(0.1f);
        }

        /// <summary>Selects the active object in the EventSystem and clicks its Button.</summary>
        public static void Click(string name)
        {
            Button button = Active<Button>(name, "button");
            EventSystem.current.SetSelectedGameObject(button.gameObject);
            button.OnPointerClick(Pointer(button.gameObject));
            Wait(0.1f);
        }

        /// <summary>Pointer down on an active pane's EventTrigger.</summary>
        public static void Press(string name)
        {
            EventTrigger trigger = Active<EventTrigger>(name, "pane");
            trigger.OnPointerDown(Pointer(trigger.gameObject));
            pressed = trigger.gameObject;
            Wait(0.1f);
        }

        public static void Release()
        {
            if (pressed == null) throw new InvalidOperationException("nothing is pressed");
            pressed.GetComponent<EventTrigger>().OnPointerUp(Pointer(pressed));
            pressed = null;
            Wait(0.1f);
        }

        static PointerEventData Pointer(GameObject target)
            => new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };

        /// <summary>Sets the value of the Slider on the active object.</summary>
        public static void Set(string name, float value)
        {
            Active<Slider>(name, "slider").value = value;
        }

        /// <summary>The T of the active object NAME; a missing object or component is an ArgumentException.</summary>
        static T Active<T>(string name, string kind) where T : Component
        {
            GameObject target = Find(name, true) ?? throw new ArgumentException("no active object " + name);
            return target.GetComponent<T>() ?? throw new ArgumentException(name + " is no " + kind);
        }

        /// <summary>The object's active flag, position and what its UI shows, or the state of the sound of that name.</summary>
        public static string Show(string name)
        {
            GameObject o = Find(name, false);
            if (o == null && UnityEngine.Object.FindObjectOfType<AudioManager>() is AudioManager audio && Array.Find(audio._sounds, s => s._name == name) is Sound sound)
                return name + ": " + (sound._source.isPlaying ? "playing" : sound._source.isPaused ? "paused" : "stopped") + ", volume " + sound._source.volume.ToString(CultureInfo.InvariantCulture);
            if (o == null) return name + ": not found";
            var text = new StringBuilder(name + ": " + (o.activeInHierarchy ? "active" : "inactive") + " at " + o.transform.position);
            if (o.transform.localScale != Vector3.one) text.Append(", scale " + o.transform.localScale);
            if (o.GetComponentInChildren<Text>() is Text label) text.Append(", text \"" + label.text + "\"");
            if (o.GetComponent<Image>() is Image image && image.sprite != null) text.Append(", sprite " + image.sprite.name);
            if (o.GetComponent<RawImage>() is RawImage raw && raw.texture != null) text.Append(", texture " + raw.texture.name);
            if (o.GetComponent<Graphic>() is Graphic graphic && graphic.color.ToString() != Color.white.ToString()) text.Append(", color " + graphic.color);
            if (o.GetComponent<Button>() is Button button) text.Append(button.interactable ? ", interactable" : ", not interactable");
            if (o.GetComponent<Slider>() is Slider slider) text.Append(", value " + slider.value.ToString(CultureInfo.InvariantCulture));
            if (o.GetComponent<Camera>() is Camera camera) text.Append(", orthographic size " + camera.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture));
            return text.ToString();
        }

        /// <summary>The scene's object of that name, an active one first; kept objects are not looked at.</summary>
        public static GameObject Find(string name, bool activeOnly)
        {
            GameObject inactive = null;
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                GameObject found = Find(root.transform, name, ref inactive);
                if (found != null) return found;
            }
            return activeOnly ? null : inactive;
        }

        static GameObject Find(Transform t, string name, ref GameObject inactive)
        {
            if (t.name == name)
            {
                if (t.gameObject.activeInHierarchy) return t.gameObject;
                if (inactive == null) inactive = t.gameObject;
            }
            foreach (Transform child in t)
            {
                GameObject found = Find(child, name, ref inactive);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Runs one typed command; false for quit.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words.Length > 0 ? words[0] : "")
            {
                case "": break;
                case "quit": return false;
                case "swipe": Swipe(argument); break;
                case "tap": Tap(); break;
                case "pinch": Pinch(argument); break;
                case "click": Click(argument); break;
                case "press": Press(argument); break;
                case "release": Release(); break;
                case "show": Console.WriteLine(Show(argument)); break;
                case "wait": Wait(float.Parse(argument, CultureInfo.InvariantCulture)); break;
                case "set":
                    int space = argument.LastIndexOf(' ');
                    Set(argument.Substring(0, Math.Max(space, 0)), float.Parse(argument.Substring(space + 1), CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("commands: swipe left|right|up|down, tap, pinch in|out, click NAME, press NAME, release, set NAME VALUE, show NAME, wait SECONDS, quit");
                    break;
            }
            return true;
        }

        public static void Main()
        {
            Start();
            int scene = -1;
            string board = null;
            do
            {
                if (SceneManager.GetActiveScene().buildIndex != scene)
                {
                    scene = SceneManager.GetActiveScene().buildIndex;
                    board = null;
                    Console.WriteLine(scene == 0 ? "Scene 0 loaded: main menu" : "Scene " + scene + " loaded: level " + scene);
                }
                if (Engine.screenText != board && scene != 0)
                {
                    board = Engine.screenText;
                    Console.Write(board);
                }
                Console.Write("> ");
                string line = Console.ReadLine();
                if (line == null) break;
                try
                {
                    if (!Run(line)) break;
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException)
                {
                    Console.WriteLine(e.Message);
                }
            } while (true);
        }
    }
}
