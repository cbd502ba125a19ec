// Stand-in for the engine's player: runs frames and takes typed commands (show, click, call, type, drag, wait, quit).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerConsole
    {
        private class CommandError : Exception
        {
            public CommandError(string message) : base(message)
            {
            }
        }

        // The objects numbered by the latest `show`.
        private static readonly List<GameObject> numbered = new List<GameObject>();

        /// <summary>
        /// Runs frames (~60 a second) and the commands read from input between them, until `quit`,
        /// Application.Quit, or the end of input (then about one more second of frames).
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
            bool eof = false;
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    queue.Enqueue(line);
                }
                Volatile.Write(ref eof, true);
            });
            reader.IsBackground = true;
            reader.Start();
            int framesAfterEof = 0;
            Stopwatch clock = Stopwatch.StartNew();
            while (!EngineLoop.QuitRequested && framesAfterEof < 60)
            {
                while (!EngineLoop.QuitRequested && queue.TryDequeue(out string line))
                {
                    Execute(line, output);
                }
                if (EngineLoop.QuitRequested)
                {
                    break;
                }
                if (Volatile.Read(ref eof) && queue.IsEmpty)
                {
                    framesAfterEof++;
                }
                Frame(output);
                if (!EngineLoop.FixedStep)
                {
                    int rest = 16 - (int)clock.ElapsedMilliseconds;
                    if (rest > 0)
                    {
                        Thread.Sleep(rest);
                    }
                    clock.Restart();
                }
            }
            output.Flush();
        }

        /// <summary>Runs one command line; errors and game exceptions are printed, never thrown.</summary>
        public static void Execute(string line, TextWriter output)
        {
            string rest = line.Trim();
            string cmd = Next(ref rest);
            try
            {
                switch (cmd)
                {
                    case "":
                        break;
                    case "show":
                        Show(output);
                        break;
                    case "click":
                        Click(Find(Next(ref rest)), output);
                        break;
                    case "call":
                        Call(rest, output);
                        break;
                    case "type":
                        GameObject field = Find(Next(ref rest));
                        TypeInto(field, rest);
                        break;
                    case "drag":
                        GameObject from = Find(Next(ref rest));
                        Drag(from, Find(Next(ref rest)), output);
                        break;
                    case "wait":
                        EngineLoop.Wait(ParseFloat(Next(ref rest)));
                        break;
                    case "quit":
                        EngineLoop.QuitRequested = true;
                        break;
                    default:
                        throw new CommandError("unknown command '" + cmd + "' (show, click, call, type, drag, wait, quit)");
                }
            }
            catch (CommandError e)
            {
                output.WriteLine("error: " + e.Message);
            }
            catch (Exception e)
            {
                PrintException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e, output);
            }
            output.Flush();
        }

        private static void Frame(TextWriter output)
        {
            try
            {
                EngineLoop.Frame();
            }
            catch (Exception e)
            {
                PrintException(e, output);
            }
        }

        private static void PrintException(Exception e, TextWriter output)
        {
            output.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
            foreach (string s in (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.")).Take(3))
            {
                output.WriteLine("  " + s.Trim());
            }
        }

        private static string Next(ref string rest)
        {
            rest = rest.TrimStart();
            int i = 0;
            while (i < rest.Length && !char.IsWhiteSpace(rest[i]))
            {
                i++;
            }
            string token = rest.Substring(0, i);
            rest = rest.Substring(i).TrimStart();
            return token;
        }

        private static float ParseFloat(string s)
        {
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
            {
                throw new CommandError("not a number: '" + s + "'");
            }
            return v;
        }

        // Components are probed without GetComponent<T>, which would add a missing engine component.
        private static T Comp<T>(GameObject go) where T : class
        {
            return go.GetComponents<Component>().OfType<T>().FirstOrDefault();
        }

        private static void Walk(Transform t, string path, List<KeyValuePair<string, GameObject>> into)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            into.Add(new KeyValuePair<string, GameObject>(path, t.gameObject));
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                Walk(c, path + "/" + c.name, into);
            }
        }

        private static List<KeyValuePair<string, GameObject>> ActiveObjects()
        {
            List<KeyValuePair<string, GameObject>> all = new List<KeyValuePair<string, GameObject>>();
            foreach (GameObject root in EngineLoop.Roots())
            {
                Walk(root.transform, root.name, all);
            }
            return all;
        }

        private static void Show(TextWriter output)
        {
            numbered.Clear();
            foreach (KeyValuePair<string, GameObject> p in ActiveObjects())
            {
                numbered.Add(p.Value);
                output.WriteLine(numbered.Count + " " + p.Key + Describe(p.Value));
            }
        }

        private static string Describe(GameObject go)
        {
            Component[] comps = go.GetComponents<Component>();
            string names = string.Join(",", comps.Where(c => !(c is Transform)).Select(c => c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : "")));
            string s = names.Length > 0 ? " [" + names + "]" : "";
            foreach (Component c in comps)
            {
                if (c is Behaviour b && !b.enabled)
                {
                    continue;
                }
                if (c is Text text)
                {
                    s += " text=\"" + OneLine(text.text) + "\"";
                }
                if (c is InputField input)
                {
                    s += " input=\"" + OneLine(input.text) + "\"";
                }
                if (c is Toggle toggle)
                {
                    s += " toggle=" + (toggle.isOn ? "on" : "off");
                }
                if (c is Slider slider)
                {
                    s += " value=" + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
                }
                if (c is Selectable sel && !sel.interactable)
                {
                    s += " interactable=false";
                }
                if (c is CanvasGroup group && group.alpha != 1)
                {
                    s += " alpha=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
                }
                if (c is Image image)
                {
                    s += (image.sprite != null ? " sprite=" + image.sprite.name : "")
                        + (image.fillAmount != 1 ? " fill=" + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "");
                }
                if (c is SpriteRenderer sr && sr.sprite != null)
                {
                    s += " sprite=" + sr.sprite.name;
                }
                if (c is Graphic graphic && graphic.color != Color.white)
                {
                    s += " color=" + graphic.color;
                }
                if (c is ParticleSystem particles)
                {
                    s += (particles.isPlaying ? " playing" : " stopped") + " at " + particles.transform.position;
                }
            }
            return s;
        }

        private static string OneLine(string s)
        {
            return (s ?? "").Replace("\r", "").Replace("\n", "\\n");
        }

        /// <summary>A number of the latest `show`, a full path, or a unique name or path ending.</summary>
        private static GameObject Find(string key)
        {
            if (key == "")
            {
                throw new CommandError("missing object (a number from `show` or a path)");
            }
            if (int.TryParse(key, out int n))
            {
                if (n < 1 || n > numbered.Count || numbered[n - 1] == null)
                {
                    throw new CommandError("no object " + n + " (run `show` first)");
                }
                return numbered[n - 1];
            }
            List<KeyValuePair<string, GameObject>> all = ActiveObjects();
            foreach (KeyValuePair<string, GameObject> p in all)
            {
                if (p.Key == key)
                {
                    return p.Value;
                }
            }
            List<KeyValuePair<string, GameObject>> hits = all.Where(p => p.Value.name == key || p.Key.EndsWith("/" + key)).ToList();
            if (hits.Count != 1)
            {
                throw new CommandError(hits.Count == 0 ? "no active object '" + key + "'" : hits.Count + " objects match '" + key + "': " + string.Join(", ", hits.Take(4).Select(p => p.Key)));
            }
            return hits[0].Value;
        }

        private static Vector2 ScreenPos(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        private static void Click(GameObject go, TextWriter output)
        {
            Vector3 pos = go.transform.position;
            Input.SetPointer(true, pos);
            Frame(output);
            Input.SetPointer(false, pos);
            // As a press on a child graphic reaches its button, the nearest button or toggle upwards takes the click.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // The clicked object is picked by name or number, not by a raycast at the pointer,
                // so it gets the click even when other UI covers it or it has no raycast-target
                // graphic, which Unity's EventSystem would need; the click also goes straight to
                // onClick or isOn, with no pointer-down, pointer-up or press transition on the
                // button.
                Selectable sel = Comp<Button>(t.gameObject) ?? (Selectable)Comp<Toggle>(t.gameObject);
                if (sel == null)
                {
                    continue;
                }
                if (!sel.interactable || !sel.enabled || !sel.gameObject.activeInHierarchy)
                {
                    output.WriteLine("not interactable: " + t.name);
                }
                else if (sel is Button button)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    ((Toggle)sel).isOn = !((Toggle)sel).isOn;
                }
                break;
            }
            Frame(output);
        }

        private static void TypeInto(GameObject go, string text)
        {
            InputField input = Comp<InputField>(go);
            Slider slider = Comp<Slider>(go);
            if (input != null)
            {
                input.text = text;
            }
            else if (slider != null)
            {
                slider.value = ParseFloat(text);
            }
            else
            {
                throw new CommandError(go.name + " has no InputField or Slider");
            }
        }

        private static PointerEventData Pointer(GameObject over, GameObject pressed)
        {
            return new PointerEventData
            {
                position = ScreenPos(over),
                pointerEnter = over,
                pointerDrag = pressed,
                lastPress = pressed,
                pointerCurrentRaycast = new RaycastResult { gameObject = over }
            };
        }

        /// <summary>Calls a public method (or interface handler) of that name taking the event data on each component.</summary>
        private static int Send(GameObject go, string method, PointerEventData data)
        {
            int n = 0;
            foreach (Component c in go.GetComponents<Component>())
            {
                // Handlers are found by public method name and parameter type, so a component with
                // a public OnBeginDrag, OnDrag or OnEndDrag method gets the call even if it does
                // not implement the matching handler interface; Unity's EventSystem calls only
                // components that implement the interface, and it matches them by that interface,
                // not by name.
                MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(PointerEventData) }, null)
                    ?? c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(BaseEventData) }, null);
                if (m != null)
                {
                    m.Invoke(c, new object[] { data });
                    n++;
                }
            }
            return n;
        }

        private static void Drag(GameObject from, GameObject to, TextWriter output)
        {
            Vector3 start = from.transform.position;
            Input.SetPointer(true, start);
            Frame(output);
            // A press on an object without drag handlers (a button in a scrolled list) is dragged by the list around it:
            // no drag events, but the release still drops on M.
            bool droppable = false;
            for (Transform t = to.transform; t != null && !droppable; t = t.parent)
            {
                droppable = t.GetComponents<Component>().OfType<IDropHandler>().Any();
            }
            if (Send(from, "OnBeginDrag", Pointer(from, from)) == 0 && !droppable)
            {
                Input.SetPointer(false, start);
                throw new CommandError(from.name + " has no drag handlers");
            }
            Input.SetPointer(true, to.transform.position);
            // OnDrag is sent only once, with the pointer already on the target, whereas Unity
            // sends it on each frame the pointer moves during a drag, so code that adds up
            // per-frame movement sees a single jump here.
            Send(from, "OnDrag", Pointer(to, from));
            Frame(output);
            Input.SetPointer(false, to.transform.position);
            // As on a real release: the drop (on the nearest drop handler upwards from M) comes before the end of the drag.
            for (Transform t = to.transform; t != null; t = t.parent)
            {
                IDropHandler[] drops = t.GetComponents<Component>().OfType<IDropHandler>().ToArray();
                foreach (IDropHandler d in drops)
                {
                    d.OnDrop(Pointer(to, from));
                }
                if (drops.Length > 0)
                {
                    break;
                }
            }
            Send(from, "OnEndDrag", Pointer(to, from));
            Frame(output);
        }

        private static void Call(string rest, TextWriter output)
        {
            string first = Next(ref rest);
            GameObject target = null;
            if (first.IndexOf('.') < 0 || int.TryParse(first, out _))
            {
                target = Find(first);
                first = Next(ref rest);
            }
            int dot = first.LastIndexOf('.');
            if (dot <= 0)
            {
                throw new CommandError("expected Component.Method, got '" + first + "'");
            }
            string typeName = first.Substring(0, dot);
            string methodName = first.Substring(dot + 1);
            List<Component> found = (target != null ? new List<GameObject> { target } : ActiveObjects().Select(p => p.Value).ToList())
                .SelectMany(go => go.GetComponents<Component>()).Where(c => c.GetType().Name == typeName).ToList();
            if (found.Count != 1)
            {
                throw new CommandError(found.Count == 0 ? "no active " + typeName : found.Count + " active " + typeName + " components; give the number from `show`");
            }
            Component comp = found[0];
            string[] args = rest.Length == 0 ? new string[0] : rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            foreach (MethodInfo m in comp.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName))
            {
                object[] values = Convert(m.GetParameters(), args, comp.gameObject);
                if (values == null)
                {
                    continue;
                }
                object result = m.Invoke(comp, values);
                if (m.ReturnType != typeof(void))
                {
                    output.WriteLine("= " + result);
                }
                return;
            }
            throw new CommandError(typeName + " has no public method " + methodName + " taking " + args.Length + " argument(s) of those kinds");
        }

        /// <summary>Arguments for the parameters, or null if they do not fit; event data parameters get a new PointerEventData.</summary>
        private static object[] Convert(ParameterInfo[] ps, string[] args, GameObject go)
        {
            object[] values = new object[ps.Length];
            int a = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                if (typeof(BaseEventData).IsAssignableFrom(t))
                {
                    values[i] = Pointer(go, go);
                    continue;
                }
                if (a >= args.Length)
                {
                    if (!ps[i].HasDefaultValue)
                    {
                        return null;
                    }
                    values[i] = ps[i].DefaultValue;
                    continue;
                }
                // A last string parameter takes the rest of the words.
                string s = t == typeof(string) && i == ps.Length - 1 ? string.Join(" ", args.Skip(a)) : args[a];
                a = t == typeof(string) && i == ps.Length - 1 ? args.Length : a + 1;
                if (!TryParse(s, t, out values[i]))
                {
                    return null;
                }
            }
            return a == args.Length ? values : null;
        }

        private static bool TryParse(string s, Type t, out object value)
        {
            value = null;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (t == typeof(string))
            {
                value = s;
            }
            else if (t == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out int i))
            {
                value = i;
            }
            else if (t == typeof(long) && long.TryParse(s, NumberStyles.Integer, inv, out long l))
            {
                value = l;
            }
            else if (t == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out float f))
            {
                value = f;
            }
            else if (t == typeof(double) && double.TryParse(s, NumberStyles.Float, inv, out double d))
            {
                value = d;
            }
            else if (t == typeof(bool) && (s == "1" || s == "0" || bool.TryParse(s, out _)))
            {
                value = s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            return value != null;
        }
    }
}
