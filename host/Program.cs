// The start of the game outside Unity: it plays Unity's part on the stand-ins of stubs/. It starts the game
// server's stand-in and points the game's hosts at it, builds scene 0 and registers "GamePrototype", runs the frame
// loop at a fixed step and reads a player's commands from stdin, one a line:
//   click NAME | press NAME | release NAME | key KEY | tap [NAME] | drag FROM TO | type NAME TEXT | away | back | wait SECONDS | show [NAME] | quit
// At the end of its input it quits as a player closing the app would (OnApplicationQuit, then OnDestroy: the game saves).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using IdleDefense;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public const float Step = 1f / 30f;

        public static int Main(string[] args)
        {
            StandIn.GameServer server = StandIn.GameServer.Start();
            string at = "127.0.0.1:" + server.Port;
            Environment.SetEnvironmentVariable("IDLEDEFENSE_HOSTS",
                "game-server.example=" + at + ",gameserver.example=" + at + ",iap-verify.example=" + at);
            Screen.SetResolution(1920, 1440, true);
            EngineLoop.RegisterScene("GamePrototype", Scenes.BuildGame);
            Scenes.BuildBoot();
            Play(Console.In, Console.Out);
            EngineLoop.Quit();
            server.Stop();
            return 0;
        }

        public static void Play(TextReader input, TextWriter output)
        {
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string arg = words.Length > 1 ? words[1].Trim() : null;
                output.WriteLine("> " + line.Trim());
                try { if (!Command(words[0], arg, output)) return; }
                catch (Exception e) { output.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
            }
        }

        static bool Command(string command, string arg, TextWriter output)
        {
            switch (command)
            {
                case "wait": Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "click": Click(arg, output); break;
                case "press": Pointer(arg, true, output); break;
                case "release": Pointer(arg, false, output); break;
                case "key": EngineLoop.FeedKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Run(Step); break;
                case "tap": Tap(arg, output); break;
                case "drag": Drag(arg, output); break;
                case "type": TypeInto(arg, output); break;
                case "away": EngineLoop.SendApplicationFocus(false); EngineLoop.SendApplicationPause(true); break;  // the Home key, as Android tells it
                case "back": EngineLoop.SendApplicationPause(false); EngineLoop.SendApplicationFocus(true); Run(Step); break;
                case "show": output.Write(Show(arg)); break;
                case "quit": return false;
                default: output.WriteLine("unknown command: " + command); break;
            }
            return true;
        }

        // Game time passes, one fixed step a frame: the whole frames of those seconds, counted, not summed.
        public static void Run(float seconds)
        {
            long frames = (long)Math.Ceiling(Math.Round(seconds / (double)Step, 6));
            for (long f = 0; f < frames && !EngineLoop.QuitRequested; f++)
                EngineLoop.RunFrame(Step);
        }

        // The active objects, in hierarchy order.
        public static IEnumerable<Transform> Live(Transform under = null)
        {
            IEnumerable<Transform> roots = under != null ? new[] { under }
                : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
            foreach (Transform root in roots)
                foreach (Transform t in Tree(root)) yield return t;
        }

        static IEnumerable<Transform> Tree(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t;
            for (int i = 0; i < t.childCount; i++)
                foreach (Transform c in Tree(t.GetChild(i))) yield return c;
        }

        static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

        // The active object of that name (or path end) with a component of that type: the last one drawn (the topmost),
        // or the k-th in hierarchy order for "NAME[k]" (e.g. the third hero slot's button: upgradeButton[2]).
        public static GameObject Find(string name, Type with = null)
        {
            int k = -1, open = name.LastIndexOf('[');
            if (open > 0 && name.EndsWith("]")) { k = int.Parse(name.Substring(open + 1, name.Length - open - 2)); name = name.Substring(0, open); }
            Transform[] found = Live().Where(t => (t.name == name || Path(t) == name || Path(t).EndsWith("/" + name)) && (with == null || t.GetComponent(with) != null)).ToArray();
            Transform t0 = k < 0 ? found.LastOrDefault() : k < found.Length ? found[k] : null;
            return t0 != null ? t0.gameObject : null;
        }

        // Where a player touches the object: its place on the screen, as its canvas's camera (else the main camera) sees it.
        static Vector3 OnScreen(GameObject go)
        {
            Canvas canvas = go.GetComponentsInParent<Canvas>().FirstOrDefault();
            return (canvas != null && canvas.worldCamera != null ? canvas.worldCamera : Camera.main).WorldToScreenPoint(go.transform.position);
        }

        // A click on the active Button (else Toggle) of that name, delivered as Unity's input module does: down, up, click. It is a
        // touch for Unity's Input too: mouse button 0 goes down in its first frame and up in its last.
        static void Click(string name, TextWriter output)
        {
            GameObject go = Find(name, typeof(Button)) ?? Find(name, typeof(Toggle));
            if (go == null) { output.WriteLine("no active button " + name); return; }
            PointerEventData d = new PointerEventData(EventSystem.current) { position = OnScreen(go) };
            EngineLoop.FeedMouseDown(d.position);
            ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            Run(Step);
            EngineLoop.FeedMouseUp(d.position);
            ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerClickHandler);
            Run(Step);
        }

        // Pointer down, or up and out, on the object of that name (the hero slots' hold-to-upgrade and skill buttons).
        static void Pointer(string name, bool down, TextWriter output)
        {
            GameObject go = Find(name);
            if (go == null) { output.WriteLine("no active object " + name); return; }
            PointerEventData d = new PointerEventData(EventSystem.current);
            if (down) ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            else
            {
                ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerExitHandler);
            }
            Run(Step);
        }

        // A touch on the object of that name (where the main camera sees it), or on the middle of the screen.
        static void Tap(string name, TextWriter output)
        {
            GameObject go = name != null ? Find(name) : null;
            if (name != null && go == null) { output.WriteLine("no active object " + name); return; }
            Vector3 screen = go != null ? OnScreen(go) : new Vector3(Screen.width / 2, Screen.height / 2);
            EngineLoop.FeedMouseDown(screen);
            Run(Step);
            EngineLoop.FeedMouseUp(screen);
            Run(Step);
        }

        // A touch that drags the object FROM onto the object TO (e.g. a hero card onto a team slot), delivered as Unity's input
        // module does: pointer down on FROM; as the pointer moves, begin drag and drag on FROM's drag handler, exit from FROM's
        // parents and enter into TO's; on release, pointer up on FROM, drop on TO, end drag, and exit (a touch leaves the screen).
        static void Drag(string arg, TextWriter output)
        {
            int cut = arg == null ? -1 : arg.LastIndexOf(' ');  // FROM may hold spaces (Card_Black knight)
            if (cut < 0) { output.WriteLine("drag FROM TO"); return; }
            string[] names = { arg.Substring(0, cut).Trim(), arg.Substring(cut + 1) };
            GameObject from = Find(names[0], typeof(IBeginDragHandler)) ?? Find(names[0]), to = Find(names[1]);
            if (from == null || to == null) { output.WriteLine("no active object " + (from == null ? names[0] : names[1])); return; }
            Vector2 start = OnScreen(from), end = OnScreen(to);
            PointerEventData d = new PointerEventData(EventSystem.current) { position = start };
            EngineLoop.FeedMouseDown(start);
            ExecuteEvents.ExecuteHierarchy(from, d, ExecuteEvents.pointerDownHandler);
            Run(Step);
            d.position = end;
            d.delta = end - start;
            GameObject dragged = ExecuteEvents.ExecuteHierarchy(from, d, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(dragged, d, ExecuteEvents.dragHandler);
            Hover(from.transform, to.transform, d);
            Run(Step);
            EngineLoop.FeedMouseUp(end);
            ExecuteEvents.ExecuteHierarchy(from, d, ExecuteEvents.pointerUpHandler);
            if (dragged != null) ExecuteEvents.ExecuteHierarchy(to, d, ExecuteEvents.dropHandler);
            ExecuteEvents.Execute(dragged, d, ExecuteEvents.endDragHandler);
            Hover(to.transform, null, d);
            Run(Step);
            if (dragged == null) output.WriteLine("nothing to drag on " + names[0]);
        }

        // The pointer moves from over one object to over another (or off the screen): exit from the first and its parents, enter
        // into the other and its parents, short of the parents they share.
        static void Hover(Transform from, Transform to, PointerEventData d)
        {
            List<Transform> left = Up(from), entered = Up(to);
            foreach (Transform t in left.Except(entered)) ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerExitHandler);
            foreach (Transform t in entered.Except(left)) ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
        }

        static List<Transform> Up(Transform t)
        {
            List<Transform> up = new List<Transform>();
            for (; t != null; t = t.parent) up.Add(t);
            return up;
        }

        // Text typed into the active InputField of that name, a character at a time through its onValidateInput, as Unity's does.
        static void TypeInto(string arg, TextWriter output)
        {
            string[] words = arg.Split(new[] { ' ' }, 2);
            GameObject go = Find(words[0], typeof(InputField));
            if (go == null) { output.WriteLine("no active input field " + words[0]); return; }
            InputField field = go.GetComponent<InputField>();
            foreach (char c in words.Length > 1 ? words[1] : "")
            {
                char added = field.onValidateInput != null ? field.onValidateInput(field.text, field.text.Length, c) : c;
                if (added != '\0') field.text += added;
            }
            Run(Step);
        }

        // What the screen shows, as text: the active Texts, the fill of the bars, the sounds playing, the sound effects played
        // since the last show, and the battle's state.
        public static string Show(string name)
        {
            StringBuilder s = new StringBuilder();
            GameObject under = name != null ? Find(name) : null;
            if (name != null && under == null) return "no active object " + name + "\n";
            foreach (Transform t in Live(under != null ? under.transform : null))
            {
                Text text = t.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                    s.Append(Path(t)).Append(": ").AppendLine(text.text.Replace("\n", " / "));
                TextMesh mesh = t.GetComponent<TextMesh>();  // the battle's texts (e.g. the power-up countdowns)
                if (mesh != null && !string.IsNullOrEmpty(mesh.text)) s.Append(Path(t)).Append(": ").AppendLine(mesh.text);
                Image image = t.GetComponent<Image>();
                if (image != null && (image.fillAmount < 1f || t.name.Contains("Progress")))
                    s.Append(Path(t)).Append(": fill ").AppendLine(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                AudioSource audio = t.GetComponent<AudioSource>();  // what is heard: the playing sources
                if (audio != null && audio.isPlaying)
                    s.Append(Path(t)).Append(": plays ").Append(audio.clip.name).AppendLine(audio.mute ? ", muted"
                        : ", volume " + audio.volume.ToString("0.00", CultureInfo.InvariantCulture));
                if (audio != null)
                    foreach (var played in audio.StandInPlayed.GroupBy(p => p))
                        s.Append(Path(t)).Append(": played ").Append(played.Key).AppendLine(played.Count() > 1 ? " (" + played.Count() + " times)" : "");
            }
            foreach (AudioSource audio in UnityEngine.Object.FindObjectsOfType<AudioSource>()) audio.StandInPlayed.Clear();
            GameData data = GameData.getInstance();
            if (name == null && data != null && GameManager.instance != null && GameManager.instance.poolsManager.getAliveEnemies() != null)
                s.AppendLine("battle: wave " + data.getGamePlayGroup().getCurrentWave() + ", gold " + data.getCurrencyGroup().getCurrentGold()
                    + ", allies " + GameManager.instance.poolsManager.getAliveTroops().Count
                    + ", enemies " + GameManager.instance.poolsManager.getAliveEnemies().Count);
            return s.ToString();
        }
    }

    // Unity's EventTrigger as the prefabs use it: pointer events on this object call methods of target (a reference that
    // Instantiate points at the copy).
    public class PointerCalls : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public MonoBehaviour target;
        public string down, up, exit;

        public static void On(GameObject go, MonoBehaviour target, string down, string up, string exit)
        {
            PointerCalls calls = Fill.Add<PointerCalls>(go);
            calls.target = target;
            calls.down = down;
            calls.up = up;
            calls.exit = exit;
        }

        void Call(string method)
        {
            if (method != null) target.GetType().GetMethod(method).Invoke(target, null);
        }

        public void OnPointerDown(PointerEventData d) { Call(down); }
        public void OnPointerUp(PointerEventData d) { Call(up); }
        public void OnPointerExit(PointerEventData d) { Call(exit); }
    }
}
