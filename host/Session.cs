// Turns typed lines into what a user at the window does, between frames of the stand-in engine.
// Pixels are counted from the top-left corner of the window (the host turns them into Unity's
// bottom-left ones). Every line that acts runs one frame after it, as a user is slower than a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.PluginWrappers;
using FrontEnd.UnityGL.UI;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Utils;
using UnityEngine;
using UnityEngine.StandIn;

namespace Priteza.Host
{
    public class Session
    {
        public const string Help =
            "move X Y | press [left|right|middle] | release [BUTTON] | tap X Y [BUTTON] | scroll D\n" +
            "touch X Y (a tap by finger on a handheld device; two quick ones at one spot are a double tap)\n" +
            "fingers N X Y DX DY (N fingers side by side from X Y drag by DX DY on a handheld device)\n" +
            "pinch X Y FROM TO (two fingers around X Y go from FROM to TO pixels apart: apart zooms in)\n" +
            "drag NAME OVER X Y (drag a UI object over another, the pointer at X Y; move and release go on)\n" +
            "key NAME (e.g. key Escape, key ctrl+z) | keydown NAME | keyup NAME\n" +
            "click NAME | dclick NAME | type NAME TEXT | select NAME ITEM | slide NAME 0..1 | show NAME\n" +
            "room | tree [NAME] | frames N | quit\n" +
            "texts (the main view's texts and where) | meter LENGTH (the laser meter's reading, e.g. meter 3.2 m)\n" +
            "page OBJECT MESSAGE [ARG] (the web page around a browser build sends a message in)\n" +
            "wait SECONDS [NAME] (frames in real time, as long as a server takes; until NAME shows)\n" +
            "NAME: an object's name, a path ending in names (\"SettingsUI/CancelButton\") or a label's text;\n" +
            "NAME#2: the second shown object of that name or text.";

        private readonly TextWriter _out;

        /// <summary>
        /// The UI object a drag started on, until the release.
        /// </summary>
        private GameObject _dragged;

        /// <summary>
        /// The last touch tap: when, where, and how many taps in a row it ended.
        /// </summary>
        private float _lastTapTime = float.NegativeInfinity;
        private Vector2 _lastTapPosition;
        private int _tapCount;

        public Session(TextWriter output)
        {
            _out = output;
        }

        public bool QuitRequested { get; private set; }

        /// <summary>
        /// Runs one typed line; a line that can't be done is reported and changes nothing.
        /// </summary>
        public void Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0 || words[0].StartsWith("#"))
            {
                return;
            }
            try
            {
                Run(words[0].ToLowerInvariant(), words.Skip(1).ToArray());
            }
            catch (HostCommandException e)
            {
                _out.WriteLine("! " + e.Message);
            }
            catch (Exception e)
            {
                // As in Unity, a script's exception is logged and the program goes on.
                Debug.LogException(e);
            }
        }

        private void Run(string command, string[] args)
        {
            switch (command)
            {
                case "move":
                    Move(Number(args, 0), Number(args, 1));
                    Frames(1);
                    break;
                case "press":
                    HostInput.PressMouse(Button(args, 0));
                    Frames(1);
                    break;
                case "release":
                    EndDrag();
                    HostInput.ReleaseMouse(Button(args, 0));
                    Frames(1);
                    break;
                case "tap":
                    var button = Button(args, 2);
                    Move(Number(args, 0), Number(args, 1));
                    Frames(1);
                    HostInput.PressMouse(button);
                    Frames(1);
                    HostInput.ReleaseMouse(button);
                    Frames(1);
                    break;
                case "touch":
                    TouchTap(Number(args, 0), Number(args, 1));
                    break;
                case "fingers":
                    FingersDrag((int)Number(args, 0), Number(args, 1), Number(args, 2), Number(args, 3), Number(args, 4));
                    break;
                case "pinch":
                    Pinch(Number(args, 0), Number(args, 1), Number(args, 2), Number(args, 3));
                    break;
                case "scroll":
                    HostInput.Scroll(Number(args, 0));
                    Frames(1);
                    break;
                case "key":
                    var keys = Keys(args);
                    foreach (var k in keys)
                    {
                        HostInput.PressKey(k);
                    }
                    Frames(1);
                    foreach (var k in keys.Reverse())
                    {
                        HostInput.ReleaseKey(k);
                    }
                    Frames(1);
                    break;
                case "keydown":
                    foreach (var k in Keys(args))
                    {
                        HostInput.PressKey(k);
                    }
                    Frames(1);
                    break;
                case "keyup":
                    foreach (var k in Keys(args).Reverse())
                    {
                        HostInput.ReleaseKey(k);
                    }
                    Frames(1);
                    break;
                case "drag":
                    Drag(Arg(args, 0), Arg(args, 1), Number(args, 2), Number(args, 3));
                    break;
                case "click":
                    UICamera.Click(Clickable(Arg(args, 0)));
                    Frames(1);
                    break;
                case "dclick":
                    var target = Clickable(Arg(args, 0));
                    UICamera.Click(target);
                    UICamera.Click(target);
                    UICamera.Notify(target, "OnDoubleClick", null);
                    Frames(1);
                    break;
                case "type":
                    TypeInto(Arg(args, 0), string.Join(" ", args.Skip(1)));
                    Frames(1);
                    break;
                case "select":
                    var popup = Component<UIPopupList>(Arg(args, 0));
                    popup.value = string.Join(" ", args.Skip(1));
                    Frames(1);
                    break;
                case "slide":
                    Component<UISlider>(Arg(args, 0)).value = Number(args, 1);
                    Frames(1);
                    break;
                case "show":
                    _out.WriteLine(Show(Arg(args, 0)));
                    break;
                case "wait":
                    Wait(Number(args, 0), args.Length > 1 ? args[1] : null);
                    break;
                case "page":
                    PageMessage(Arg(args, 0), Arg(args, 1), args.Length > 2 ? args[2] : null);
                    Frames(1);
                    break;
                case "room":
                    PrintRoom();
                    break;
                case "texts":
                    PrintTexts();
                    break;
                case "meter":
                    // The laser distance meter's reading, as its plug-in reports it.
                    DistanceMeterPluginManager.RaiseEvent("DistanceRecieved",
                        DistanceParser.Parse(string.Join(" ", args), CultureInfo.InvariantCulture));
                    Frames(1);
                    break;
                case "tree":
                    PrintTree(args.Length > 0 ? Find(args[0], false) : null);
                    break;
                case "frames":
                    Frames((int)Number(args, 0));
                    break;
                case "help":
                    _out.WriteLine(Help);
                    break;
                case "quit":
                case "exit":
                    QuitRequested = true;
                    break;
                default:
                    throw new HostCommandException("unknown command '" + command + "'; type help");
            }
        }

        public static void Frames(int count)
        {
            for (var i = 0; i < count && !Engine.QuitRequested; i++)
            {
                Engine.RunFrame();
            }
        }

        /// <summary>
        /// Frames at about 60 a second for that long, or until the object NAME (or a label showing that
        /// text) is shown: for answers that take real time (a server, a catalog read on a thread).
        /// </summary>
        private static void Wait(float seconds, string name)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds && !Engine.QuitRequested)
            {
                Engine.RunFrame();
                if (name != null && AllObjects().Any(go => go.activeInHierarchy && (PathMatches(go, name.Split('/'))
                    || go.GetComponent<UILabel>() != null && string.Equals(go.GetComponent<UILabel>().text, name, StringComparison.OrdinalIgnoreCase))))
                {
                    return;
                }
                System.Threading.Thread.Sleep(16);
            }
            if (name != null)
            {
                throw new HostCommandException("'" + name + "' not shown after " + seconds + " s");
            }
        }

        /// <summary>
        /// The left button goes down on a UI object and drags it to pixel X Y, over the object OVER
        /// (active once the drag started, e.g. the sidebrowser's DropCollider over the work area):
        /// NGUI's OnPress, OnDragStart and OnDrag. A few frames let a drop take effect.
        /// </summary>
        private void Drag(string name, string over, float x, float y)
        {
            var go = Clickable(name);
            UICamera.Hover(go);
            HostInput.PressMouse(0);
            UICamera.Press(go, true);
            UICamera.currentTouch.dragged = go;
            UICamera.Notify(go, "OnDragStart", null);
            _dragged = UICamera.currentTouch.dragged;
            Frames(1);
            var start = Input.mousePosition;
            HostInput.MoveMouse(x, Screen.height - y);
            UICamera.Hover(Find(over));
            UICamera.Notify(_dragged, "OnDrag", new Vector2(x - start.x, Screen.height - y - start.y));
            Frames(4);
        }

        /// <summary>
        /// The release of a drag: OnDragEnd and OnPress(false) to the dragged object, if it is
        /// still there (a drop on the work area takes it away).
        /// </summary>
        private void EndDrag()
        {
            var go = _dragged;
            _dragged = null;
            if (go != null)
            {
                UICamera.currentTouchID = -1;
                UICamera.Notify(go, "OnDragEnd", null);
                UICamera.Press(go, false);
            }
        }

        /// <summary>
        /// A finger goes down at pixel X Y in one frame and up in the next. The device counts a
        /// tap within half a second of the last one at the same spot as its next (Touch.tapCount).
        /// </summary>
        private void TouchTap(float x, float y)
        {
            var position = new Vector2(x, Screen.height - y);
            _tapCount = Time.time - _lastTapTime < 0.5f && position == _lastTapPosition ? _tapCount + 1 : 1;
            UICamera.hoveredObject = null;
            HostInput.SetTouches(new Touch { position = position, phase = TouchPhase.Began, tapCount = _tapCount });
            Frames(1);
            HostInput.SetTouches(new Touch { position = position, phase = TouchPhase.Ended, tapCount = _tapCount });
            Frames(1);
            HostInput.SetTouches();
            _lastTapTime = Time.time;
            _lastTapPosition = position;
        }

        /// <summary>
        /// N fingers, 40 pixels apart from pixel X Y to the right, go down, move by DX DY together
        /// and go up.
        /// </summary>
        private static void FingersDrag(int count, float x, float y, float dx, float dy)
        {
            var start = Enumerable.Range(0, count).Select(i => new Vector2(x + 40 * i, Screen.height - y)).ToArray();
            MoveFingers(start, start.Select(p => p + new Vector2(dx, -dy)).ToArray());
        }

        /// <summary>
        /// Two fingers side by side, centred on pixel X Y, go down FROM pixels apart, move to TO
        /// pixels apart and go up.
        /// </summary>
        private static void Pinch(float x, float y, float from, float to)
        {
            var centre = new Vector2(x, Screen.height - y);
            var half = new Vector2(0.5f, 0);
            MoveFingers(new[] { centre - half * from, centre + half * from }, new[] { centre - half * to, centre + half * to });
        }

        /// <summary>
        /// Fingers go down at their start pixels in one frame, move to their end pixels in the
        /// next and go up in the one after.
        /// </summary>
        private static void MoveFingers(Vector2[] start, Vector2[] end)
        {
            UICamera.hoveredObject = null;
            HostInput.SetTouches(start.Select((p, i) => new Touch { fingerId = i, position = p, phase = TouchPhase.Began }).ToArray());
            Frames(1);
            HostInput.SetTouches(end.Select((p, i) => new Touch { fingerId = i, position = p, deltaPosition = p - start[i], phase = TouchPhase.Moved }).ToArray());
            Frames(1);
            HostInput.SetTouches(end.Select((p, i) => new Touch { fingerId = i, position = p, phase = TouchPhase.Ended }).ToArray());
            Frames(1);
            HostInput.SetTouches();
        }

        private static void Move(float x, float y)
        {
            UICamera.hoveredObject = null;
            HostInput.MoveMouse(x, Screen.height - y);
        }

        // ---- arguments ----

        /// <summary>
        /// Words split at blanks; "double quotes" keep blanks in one word.
        /// </summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var current = new System.Text.StringBuilder();
            var quoted = false;
            var any = false;
            foreach (var c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any)
                    {
                        words.Add(current.ToString());
                    }
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any)
            {
                words.Add(current.ToString());
            }
            return words;
        }

        private static string Arg(string[] args, int index)
        {
            if (index >= args.Length)
            {
                throw new HostCommandException("missing argument " + (index + 1));
            }
            return args[index];
        }

        private static float Number(string[] args, int index)
        {
            float value;
            if (!float.TryParse(Arg(args, index), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new HostCommandException("not a number: " + args[index]);
            }
            return value;
        }

        private static int Button(string[] args, int index)
        {
            if (index >= args.Length)
            {
                return 0;
            }
            switch (args[index].ToLowerInvariant())
            {
                case "left":
                case "0":
                    return 0;
                case "right":
                case "1":
                    return 1;
                case "middle":
                case "2":
                    return 2;
                default:
                    throw new HostCommandException("no such button: " + args[index]);
            }
        }

        /// <summary>
        /// A key by its KeyCode name; "ctrl+z" holds the modifiers first (ctrl, shift, alt).
        /// </summary>
        private static KeyCode[] Keys(string[] args)
        {
            var keys = new List<KeyCode>();
            foreach (var part in Arg(args, 0).Split('+'))
            {
                switch (part.ToLowerInvariant())
                {
                    case "ctrl":
                    case "control":
                        keys.Add(KeyCode.LeftControl);
                        continue;
                    case "shift":
                        keys.Add(KeyCode.LeftShift);
                        continue;
                    case "alt":
                        keys.Add(KeyCode.LeftAlt);
                        continue;
                }
                KeyCode key;
                if (part.Length == 1 && char.IsDigit(part[0]))
                {
                    key = KeyCode.Alpha0 + (part[0] - '0');
                }
                else if (!Enum.TryParse(part, true, out key))
                {
                    throw new HostCommandException("no such key: " + part);
                }
                keys.Add(key);
            }
            return keys.ToArray();
        }

        // ---- finding UI objects ----

        private static IEnumerable<GameObject> AllObjects()
        {
            foreach (var root in Scenes.Roots)
            {
                if (root == null)
                {
                    continue;
                }
                foreach (var go in Descendants(root))
                {
                    yield return go;
                }
            }
        }

        private static IEnumerable<GameObject> Descendants(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (var d in Descendants(child.gameObject))
                {
                    yield return d;
                }
            }
        }

        /// <summary>
        /// An object by name or by a path of names ending in it, active ones first; else the
        /// object of an active label showing that text.
        /// </summary>
        public static GameObject Find(string name, bool labels = true)
        {
            var hash = name.LastIndexOf('#');
            int nth;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth) && nth > 0)
            {
                return FindNth(name.Substring(0, hash), nth);
            }
            var parts = name.Split('/');
            var matches = AllObjects().Where(go => PathMatches(go, parts)).ToList();
            var found = matches.FirstOrDefault(go => go.activeInHierarchy) ?? matches.FirstOrDefault();
            if (found != null)
            {
                return found;
            }
            if (labels)
            {
                var label = AllObjects().Where(go => go.activeInHierarchy)
                    .Select(go => go.GetComponent<UILabel>())
                    .FirstOrDefault(l => l != null && string.Equals(l.text, name, StringComparison.OrdinalIgnoreCase));
                if (label != null)
                {
                    return label.gameObject;
                }
            }
            throw new HostCommandException("no object '" + name + "'");
        }

        /// <summary>
        /// The nth shown object of that name or path, else of a label showing that text (tabs of the
        /// same name).
        /// </summary>
        private static GameObject FindNth(string name, int nth)
        {
            var parts = name.Split('/');
            var shown = AllObjects().Where(go => go.activeInHierarchy).ToList();
            var matches = shown.Where(go => PathMatches(go, parts)).ToList();
            if (matches.Count == 0)
            {
                matches = shown.Where(go => go.GetComponent<UILabel>() != null
                    && string.Equals(go.GetComponent<UILabel>().text, name, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            if (nth > matches.Count)
            {
                throw new HostCommandException("no shown object '" + name + "' #" + nth);
            }
            return matches[nth - 1];
        }

        /// <summary>
        /// What the page's SendMessage(object, message, arg) does: a number arrives as a number,
        /// other text as text.
        /// </summary>
        private static void PageMessage(string objectName, string message, string arg)
        {
            var target = GameObject.Find(objectName);
            if (target == null)
            {
                throw new HostCommandException("no object '" + objectName + "' to send " + message + " to");
            }
            int number;
            if (arg == null)
            {
                target.SendMessage(message);
            }
            else if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                target.SendMessage(message, number);
            }
            else
            {
                target.SendMessage(message, arg);
            }
        }

        private static bool PathMatches(GameObject go, string[] parts)
        {
            var t = go.transform;
            for (var i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
                t = t.parent;
            }
            return true;
        }

        /// <summary>
        /// The object a click on NAME reaches: the object itself, or for a label the nearest
        /// object above it that answers clicks; only a shown one whose collider and button are on.
        /// </summary>
        private static GameObject Clickable(string name)
        {
            var go = Find(name);
            for (var t = go.transform; t != null; t = t.parent)
            {
                if (AnswersClicks(t.gameObject))
                {
                    go = t.gameObject;
                    break;
                }
            }
            if (!go.activeInHierarchy)
            {
                throw new HostCommandException("'" + name + "' is not shown");
            }
            var collider = go.GetComponent<Collider>();
            var button = go.GetComponent<UIButton>();
            if (collider != null && !collider.enabled || button != null && !button.isEnabled)
            {
                throw new HostCommandException("'" + name + "' is not enabled");
            }
            return go;
        }

        private static bool AnswersClicks(GameObject go)
        {
            return go.GetComponents<MonoBehaviour>().Any(mb =>
                mb is UIButton || mb is UIToggle
                || mb.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null
                || mb.GetType().GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null);
        }

        private static T Component<T>(string name) where T : Component
        {
            var go = Find(name);
            var c = go.GetComponent<T>() ?? go.GetComponentInChildren<T>(true);
            if (c == null)
            {
                throw new HostCommandException("'" + name + "' has no " + typeof(T).Name);
            }
            return c;
        }

        /// <summary>
        /// Focuses the input, sets its text as typed (through its character check), submits it
        /// as Return does, and leaves it.
        /// </summary>
        private static void TypeInto(string name, string text)
        {
            var input = Component<UIInput>(name);
            input.SetFocus();
            input.value = "";
            input.Insert(text);
            input.Submit();
            input.RemoveFocus();
        }

        private static string Show(string name)
        {
            var go = Find(name);
            var input = go.GetComponent<UIInput>() ?? go.GetComponentInChildren<UIInput>(true);
            if (input != null)
            {
                return input.value;
            }
            var popup = go.GetComponent<UIPopupList>();
            if (popup != null)
            {
                return popup.value;
            }
            var toggle = go.GetComponent<UIToggle>();
            if (toggle != null)
            {
                return toggle.value ? "on" : "off";
            }
            var label = go.GetComponent<UILabel>() ?? go.GetComponentInChildren<UILabel>(true);
            if (label != null)
            {
                return label.text;
            }
            // The stand-in draws nothing, so the pose of an object, a camera's field of view and
            // whether a renderer draws tell what the screen would show.
            var shown = (go.activeInHierarchy ? "(shown, no text)" : "(hidden)") + " at " + go.transform.position + " turned " + go.transform.eulerAngles;
            var camera = go.GetComponent<Camera>();
            if (camera != null)
            {
                shown += " field of view " + camera.fieldOfView.ToString("F1", CultureInfo.InvariantCulture);
            }
            var renderer = go.GetComponent<Renderer>();
            if (renderer != null)
            {
                shown += renderer.enabled ? " drawn" : " not drawn";
            }
            return shown;
        }

        // ---- the view model ----

        private static Priteza.WP.ViewModel.UiProxy Proxy()
        {
            var frontend = Scenes.Frontend;
            if (frontend == null || frontend.Proxy == null)
            {
                throw new HostCommandException("the editor is not running");
            }
            return frontend.Proxy;
        }

        private void PrintRoom()
        {
            var room = Proxy().Room;
            _out.WriteLine("walls: " + room.Walls.Count + (room.IsClosed() ? ", closed" : ", open"));
            foreach (var wall in room.Walls)
            {
                var finish = wall.FrontFace.BackgroundRegion is Priteza.WP.Shared.DataModel.EmptyRegion ? "" : ", " + DescribeRegion(wall.FrontFace.BackgroundRegion);
                _out.WriteLine("  " + wall.StartKnot.Location + " -> " + wall.EndKnot.Location + finish);
            }
            foreach (var region in room.Floor.Face.Regions)
            {
                _out.WriteLine("  floor region: " + DescribeRegion(region));
            }
        }

        /// <summary>
        /// A region's kind and finish, its size (x, y, width, height of its bounds) and angle.
        /// </summary>
        public static string DescribeRegion(Priteza.WP.Shared.DataModel.SurfaceRegion region)
        {
            var b = region.FinalArea.GetBounds();
            var tiled = region as Priteza.WP.Shared.DataModel.TiledSurfaceRegion;
            var textured = region as Priteza.WP.Shared.DataModel.TexturedSurfaceRegion;
            var finish = tiled != null ? " tile " + tiled.TilingSchema.Tiles[0].Metadata.GetInfo().Id + ", grout " + tiled.Grout.Metadata?.GetInfo().Id
                : textured != null ? " material " + textured.MaterialInfo.Metadata.GetInfo().Id : "";
            return region.GetType().Name + finish + string.Format(CultureInfo.InvariantCulture, " ({0:0}, {1:0}, {2:0} x {3:0})",
                b.X, b.Y, b.Width, b.Height);
        }

        /// <summary>
        /// The texts the main 2D view shows (dimensions, the ruler's measurement) at their base
        /// points in pixels from the top left; for a text a click edits, where to click (the
        /// middle of its box in the frontend's text layer).
        /// </summary>
        private void PrintTexts()
        {
            var view = Proxy().CurrentView2D;
            if (view == null)
            {
                throw new HostCommandException("no 2D view is shown");
            }
            var layer = Scenes.Frontend.TextInteractionLayer;
            var boxes = (System.Collections.IDictionary)layer.GetType()
                .GetField("_shapes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(layer);
            // The view's shapes in pixels, as the frontend draws them.
            var shown = (IEnumerable<IUiAdapterShape>)view.GetType().GetProperty("TransformedVisibleShapes").GetValue(view);
            foreach (var text in shown.OfType<IUiAdapterShape<Text>>())
            {
                var shape = text.Shape;
                var edit = "";
                if (boxes.Contains(text.Id))
                {
                    var box = boxes[text.Id];
                    var hull = ((IEnumerable<GalmeRel.Float2>)box.GetType().GetField("TextHull").GetValue(box)).ToList();
                    edit = string.Format(CultureInfo.InvariantCulture, " [edit: click {0:0} {1:0}]",
                        hull.Average(p => p.X), hull.Average(p => p.Y));
                }
                _out.WriteLine(string.Format(CultureInfo.InvariantCulture, "  \"{0}\" at {1:0} {2:0}{3}",
                    shape.TheText, shape.BasePoint.X, shape.BasePoint.Y, edit));
            }
        }

        private void PrintTree(GameObject from)
        {
            foreach (var root in from != null ? new[] { from } : Scenes.Roots.Where(r => r != null))
            {
                PrintTree(root, 0);
            }
        }

        private void PrintTree(GameObject go, int depth)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            var label = go.GetComponent<UILabel>();
            var text = label != null && label.text.Length > 0 ? "  \"" + label.text + "\"" : "";
            var buttons = go.GetComponent<UIButton>() != null ? " [button]" : "";
            _out.WriteLine(new string(' ', depth * 2) + go.name + buttons + text);
            foreach (Transform child in go.transform)
            {
                PrintTree(child.gameObject, depth + 1);
            }
        }
    }

    public class HostCommandException : Exception
    {
        public HostCommandException(string message)
            : base(message)
        {
        }
    }
}
