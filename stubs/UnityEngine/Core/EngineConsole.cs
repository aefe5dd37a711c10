// Stand-in for Unity's screen and finger, written for this project: the player loop reads commands from a
// text input between frames. show | click PATH | type PATH TEXT | drag PATH DX DY | key NAME | touch X Y | scan TEXT |
// wait SECONDS | quit
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineConsole
    {
        // Runs frames and the commands read from input until `quit`, Application.Quit or the input's end.
        public static void Run(TextReader input, TextWriter output)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            while (!PlayerLoop.sQuit)
            {
                string line;
                if (lines.TryTake(out line))
                    Execute(line, output);
                else if (lines.IsCompleted)
                    break;
                else
                    PlayerLoop.Step();
            }
            Application.Quit();
        }

        public static void Execute(string line, TextWriter output)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            switch (words[0])
            {
                case "show":
                    output.Write(Show());
                    break;
                case "click":
                    if (words.Length > 1 && !Click(line.Trim().Substring(6)))
                        output.WriteLine("cannot click " + line.Trim().Substring(6));
                    break;
                case "type":
                    if (words.Length < 3 || !Type(words[1], words[2]))
                        output.WriteLine("cannot type into " + (words.Length > 1 ? words[1] : ""));
                    break;
                case "drag":
                    var d = line.Trim().Split(' ');
                    if (d.Length < 4 || !Drag(d[1], new Vector2(float.Parse(d[2], CultureInfo.InvariantCulture), float.Parse(d[3], CultureInfo.InvariantCulture))))
                        output.WriteLine("cannot drag " + (d.Length > 1 ? d[1] : ""));
                    break;
                case "key":
                    if (words.Length < 2 || !Input.Key(words[1]))
                        output.WriteLine("no key " + (words.Length > 1 ? words[1] : ""));
                    break;
                case "touch":
                    var xy = line.Trim().Split(' ');
                    Input.Tap(float.Parse(xy[1], CultureInfo.InvariantCulture), float.Parse(xy[2], CultureInfo.InvariantCulture));
                    PlayerLoop.Step();
                    break;
                case "scan":
                    if (words.Length < 2 || !Scan(line.Trim().Substring(4).Trim()))
                        output.WriteLine("no camera is filming");
                    break;
                case "wait":
                    PlayerLoop.Wait(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    output.WriteLine("commands: show | click PATH | type PATH TEXT | drag PATH DX DY | key NAME | touch X Y | scan TEXT | wait SECONDS | quit");
                    break;
            }
            output.Flush();
        }

        // The active objects that show something, each with its path from its root.
        public static string Show()
        {
            var text = new StringBuilder();
            foreach (var root in PlayerLoop.Roots().Where(r => r.activeInHierarchy))
                Show(root.transform, root.name, text);
            return text.ToString();
        }

        static void Show(Transform t, string path, StringBuilder text)
        {
            var states = t.gameObject.mComponents.Where(c => !(c is Behaviour) || ((Behaviour)c).enabled)
                .OrderBy(c => c is UI.Image).Select(c => c.ConsoleState()).Where(s => s != null).ToArray();
            if (states.Length > 0)
                text.Append(path).Append("  ").AppendLine(string.Join("  ", states));
            foreach (var child in t.mChildren.ToArray())
                if (child.gameObject.mActiveSelf)
                    Show(child, path + "/" + child.name, text);
        }

        // A tap on the active object at PATH: its Button or Toggle.
        public static bool Click(string path)
        {
            var go = GameObject.Find(path);
            if (go == null)
                return false;
            return go.GetComponents<Component>().Any(c => c.ConsoleClick());
        }

        // A finger's swipe on the active object at PATH, as the event system sends it: to the nearest object at or
        // above it that handles drags, its begin-drag handlers, then the move over a few frames, then the end.
        public static bool Drag(string path, Vector2 move)
        {
            var go = GameObject.Find(path);
            Transform target = go == null ? null : go.transform;
            // The search stops at the first object with any event handler, even one that only
            // takes clicks; Unity's input module instead sends drags to the nearest object with an
            // IDragHandler.
            while (target != null && target.GetComponent<IEventSystemHandler>() == null)
                target = target.parent;
            if (target == null)
                return false;
            const int steps = 5;
            // Only delta is set on this event. Position, pressPosition and pointerDrag keep their
            // defaults, where Unity's input module fills them in.
            var data = new PointerEventData { delta = new Vector2(move.x / steps, move.y / steps) };
            Send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            for (int i = 0; i < steps; i++)
            {
                Send<IDragHandler>(target, h => h.OnDrag(data));
                PlayerLoop.Step();
            }
            Send<IEndDragHandler>(target, h => h.OnEndDrag(data));
            PlayerLoop.Step();
            return true;
        }

        // An event to each handler on the object; an exception is logged, as the event system does.
        static void Send<T>(Transform target, Action<T> send)
        {
            foreach (var h in target.GetComponents<T>())
            {
                try
                {
                    send(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The phone's camera: `scan TEXT` holds a code with that text up to it. Whatever films at that moment (the EasyAR
        // stand-in's CameraDevice, while started) is told, once; an exception is logged, as the frame that sees it would.
        public static event Action<string> CodeShown;

        static bool Scan(string text)
        {
            if (CodeShown == null)
                return false;
            foreach (Action<string> see in CodeShown.GetInvocationList())
            {
                try
                {
                    see(text);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            PlayerLoop.Step();
            return true;
        }

        public static bool Type(string path, string text)
        {
            var go = GameObject.Find(path);
            return go != null && go.GetComponents<Component>().Any(c => c.ConsoleType(text));
        }
    }
}
