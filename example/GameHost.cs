// The host's commands: each runs on the game as a player would act on it, then frames run.
using System;
using System.Globalization;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Static command interpreter. Start prepares the engine and loads the first scene. Execute
    /// parses one text line and acts through the buttons, fields, sliders and player input a user
    /// would touch. Most commands then advance a frame so the next command sees their effect.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Only Stop sets this; Program's loop ends once it is true.
        /// </summary>
        public static bool Quit { get; private set; }

        public static void Start(string[] args)
        {
            // Cleared together with the engine, so the command loop runs again after an earlier
            // Stop.
            Quit = false;
            EngineHost.Reset();
            EngineHost.SetPhysics(Physics.Simulate);
            // Scene builders must be registered before LoadScene below asks for one by name.
            Scenes.Register();
            // A scene name as the argument plays that scene directly (a level auto-hosts), as in the editor.
            UnityEngine.SceneManagement.SceneManager.LoadScene(args.Length == 1 ? args[0] : "Menu");
            // One frame lets the loaded scene's objects appear before Join looks up the menu's
            // buttons by path.
            Frame();
            // With two or more arguments the scene is always Menu, since only a single argument
            // names a scene; "join" then drives that menu.
            if (args.Length >= 2 && args[0] == "join") Join(args[1]);
        }

        // A remote copy joins as a user would: the join page, the address typed, the Join button.
        static void Join(string address)
        {
            // The join page has to be open first, because Find only sees active objects and the
            // address field lies under it.
            Execute("click Main Menu/Join Button");
            Execute("type Main Menu/Join Menu/IP Page/Address " + address);
            Execute("click Main Menu/Join Menu/IP Page/Join");
        }

        public static void Frame() => EngineHost.Frame();

        // Runs the game for that long: at once when alone, at the clock's pace while another copy plays along
        // (both copies' frames must then keep the same time).
        static void Run(float seconds)
        {
            // Alone means fewer than two server connections and not a remote client. A remote
            // client (client active, server not) always takes the paced loop below.
            if (NetworkServer.connections.Count < 2 && (NetworkServer.active || !NetworkClient.active)) { EngineHost.Run(seconds); return; }
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The frame count is seconds / Time.Step rounded, but at least one; with a 0.02 s
            // step, 0.5 s gives 25 frames and 0.001 s still gives 1.
            for (int frame = 1; frame <= Math.Max(1, Math.Round(seconds / Time.Step)); frame++)
            {
                Frame();
                // Milliseconds the simulated time is ahead of the wall clock; when frames fall
                // behind, the value is negative and no sleep lets them catch up.
                int ahead = (int)(frame * Time.Step * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) System.Threading.Thread.Sleep(ahead);
            }
        }

        public static void Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line just advances one frame.
            if (parts.Length == 0) { Frame(); return; }
            // Everything after the command word, with its inner spaces kept, so object paths and
            // typed text may contain spaces.
            string rest = line.Trim().Substring(parts[0].Length).Trim();
            try
            {
                // Cases that break get the single Frame at the end. Those that return skip it:
                // move and wait run their own frames, screen and find only read, and quit ends the
                // game.
                switch (parts[0])
                {
                    case "click": Click(rest); break;
                    case "type": Type(rest); break;
                    case "select": Select(rest); break;
                    // The key stays down for exactly one frame before it is released; the Frame
                    // after the switch then shows the release.
                    case "key": Input.Press(Key(parts[1])); Frame(); Input.Release(Key(parts[1])); break;
                    // Stays pressed across later commands until a matching release.
                    case "hold": Input.Press(Key(parts[1])); break;
                    case "release": Input.Release(Key(parts[1])); break;
                    case "input": SendInput(parts); break;
                    case "aim": Aim(rest); break;
                    case "move": Move(F(parts[1]), F(parts[2]), F(parts[3])); return;
                    case "wait": Run(F(parts[1])); return;
                    case "screen": Screen(); return;
                    case "find": Describe(rest); return;
                    case "quit": Stop(); return;
                    default: Console.WriteLine("Unknown command: " + parts[0]); return;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                // A failed command still falls through to the Frame below. Failures include a
                // missing argument, a bad number or key name, and an object Find cannot match.
                Console.WriteLine("Command failed: " + e.Message);
            }
            Frame();
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same on every machine locale.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        /// <summary>
        /// Case-insensitive, so "space" and "Space" give the same KeyCode.
        /// </summary>
        static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);

        // Finds an active object by its path of names from the scene root, or by its name alone.
        public static GameObject Find(string path)
        {
            // Inactive objects are left out, so hidden menus cannot be clicked or typed into.
            var all = EngineHost.Objects.Where(g => g.activeInHierarchy).ToList();
            // Tried in order: the full path, then a path ending in "/" plus the text, then a bare
            // name, with the first object in EngineHost.Objects order winning each time. For
            // example, "Join Button" matches "Main Menu/Join Button" by suffix.
            return all.FirstOrDefault(g => EngineHost.PathOf(g.transform) == path)
                ?? all.FirstOrDefault(g => EngineHost.PathOf(g.transform).EndsWith("/" + path))
                ?? all.FirstOrDefault(g => g.name == path)
                ?? throw new ArgumentException("No active object at " + path);
        }

        // Finds the longest prefix of the words that names an object; the remaining words are the argument.
        static (GameObject go, string arg) FindWithArgument(string text)
        {
            string[] words = text.Split(' ');
            // Starts with every word but the last, so at least one word is always left as the
            // argument. For "Options/Volume Slider 0.5" it tries "Options/Volume Slider" first and
            // returns the argument "0.5".
            for (int n = words.Length - 1; n >= 1; n--)
            {
                // Only Find's ArgumentException is swallowed; a shorter prefix is then tried.
                try { return (Find(string.Join(" ", words.Take(n))), string.Join(" ", words.Skip(n))); }
                catch (ArgumentException) { }
            }
            throw new ArgumentException("No active object in: " + text);
        }

        static void Click(string path)
        {
            var button = Find(path).GetComponent<Button>() ?? throw new ArgumentException(path + " is not a button");
            // A disabled button is reported, not treated as an error, and the frame still runs.
            if (!button.interactable) { Console.WriteLine(path + " is not interactable"); return; }
            // Listeners are invoked directly; no pointer events are raised.
            button.onClick.Invoke();
        }

        static void Type(string text)
        {
            var (go, value) = FindWithArgument(text);
            var field = go.GetComponent<TMP_InputField>() ?? throw new ArgumentException(go.name + " is not an input field");
            field.text = value;
            // Listeners that react when editing ends get the same value that was just set.
            field.onEndEdit.Invoke(value);
        }

        static void Select(string text)
        {
            var (go, value) = FindWithArgument(text);
            // A slider is tried before a dropdown. A slider reads the argument as a float, a
            // dropdown as an option index.
            if (go.GetComponent<Slider>() is Slider slider) { slider.value = F(value); return; }
            var dropdown = go.GetComponent<TMP_Dropdown>() ?? throw new ArgumentException(go.name + " is not a dropdown or slider");
            dropdown.value = int.Parse(value);
        }

        static GameObject LocalPlayer() =>
            NetworkClient.localPlayer != null ? NetworkClient.localPlayer.gameObject : throw new ArgumentException("No local player");

        static void SendInput(string[] parts)
        {
            var input = LocalPlayer().GetComponent<PlayerInput>();
            // Four or more words send a two-axis value and three words send one number; "input
            // Jump" sends 1.
            if (parts.Length >= 4) input.Send(parts[1], new Vector2(F(parts[2]), F(parts[3])));
            else input.Send(parts[1], parts.Length == 3 ? F(parts[2]) : 1f);
        }

        // Turns the local player's camera (its virtual camera, which the main camera follows) towards the object,
        // puts the mouse on it and looks, so the player senses it.
        static void Aim(string path)
        {
            GameObject target = Find(path);
            Camera camera = Camera.main ?? throw new ArgumentException("No main camera");
            // Aims at the centre of the first collider's bounds in the object or its children,
            // falling back to the object's position.
            Vector3 point = target.GetComponentInChildren<Collider>() is Collider c ? c.bounds.center : target.transform.position;
            var movement = NetworkClient.localPlayer != null ? NetworkClient.localPlayer.GetComponent<PlayerMovement>() : null;
            // The player's own camera object is used while active; otherwise the main camera turns
            // itself.
            Transform eye = movement != null && movement._Camera.activeInHierarchy ? movement._Camera.transform : camera.transform;
            eye.LookAt(point);
            // The main camera is copied at once instead of waiting for a later LateUpdate to
            // follow the eye.
            camera.transform.SetPositionAndRotation(eye.position, eye.rotation);
            // The pointer is centred, which lies on the line the camera now looks along.
            Input.mousePosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
            if (movement != null) movement.GetComponent<PlayerInput>().Send("Look", Vector2.zero);
        }

        static void Move(float x, float z, float seconds)
        {
            var input = LocalPlayer().GetComponent<PlayerInput>();
            // Move sends x and z as one vector, holds it for the given seconds, then sends zero.
            // The closing Frame lets the stop take effect, which is why Execute returns without
            // another one.
            input.Send("Move", new Vector2(x, z));
            Run(seconds);
            input.Send("Move", Vector2.zero);
            Frame();
        }

        static void Screen()
        {
            // Prints every enabled, non-blank text on an active object, prefixed with that
            // object's path.
            foreach (GameObject go in EngineHost.Objects.Where(g => g.activeInHierarchy))
                foreach (TMP_Text t in go.GetComponents<TMP_Text>())
                    if (t.enabled && !string.IsNullOrWhiteSpace(t.text)) Console.WriteLine($"{EngineHost.PathOf(go.transform)}: {t.text}");
        }

        static void Describe(string name)
        {
            // Unlike Find, this also matches inactive objects, by exact name or full path. No
            // match prints nothing.
            foreach (GameObject go in EngineHost.Objects.Where(g => g.name == name || EngineHost.PathOf(g.transform) == name))
            {
                Console.WriteLine($"{EngineHost.PathOf(go.transform)} at {go.transform.position} {(go.activeInHierarchy ? "active" : "inactive")}");
                foreach (Component c in go.GetComponents<Component>())
                    Console.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + State(c));
            }
        }

        // What a player sees of an animator (its parameters) or a book (its open page).
        static string State(Component c) => c switch
        {
            Animator a when a.parameters.Length > 0 => ": " + string.Join(", ", a.parameters.Select(p =>
                p.name + "=" + (p.type == AnimatorControllerParameterType.Float ? a.GetFloat(p.name) : (object)a.GetBool(p.name)))),
            Book book => $": current page {book.currentPage} of {book.TotalPageCount}",
            _ => "",
        };

        // Quitting as the engine does: OnApplicationQuit on every script, then the network stops.
        public static void Stop()
        {
            // The list is copied so handlers that create or destroy objects do not disturb the
            // loop; objects without the method are skipped.
            foreach (GameObject go in EngineHost.Objects.ToList())
                go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
            var manager = NetworkManager.singleton;
            if (manager != null)
            {
                // A host stops both sides and a remote client stops its client; with neither
                // active, nothing is stopped.
                if (NetworkServer.active) manager.StopHost();
                else if (NetworkClient.active) manager.StopClient();
            }
            // Set last, after the network has stopped.
            Quit = true;
        }
    }
}
