// The start program: plays the engine player's part for the game, headless.
//
// It sets the engine stand-in's folders and platform, creates what the first scene held (the event system object with the
// game's input modules), shows MainLoaderScreen and runs frames at a steady rate (30 a second, on the wall clock) until the
// game quits or standard input ends. It prints each window shown or hidden; the engine stand-in's log prints what the game
// logs (errors and exceptions to standard error). Typed lines stand for the screen, mouse and keyboard:
//   list                          the shown windows, with their buttons, input fields, sliders, texts and battle objects (object
//                                 paths from the window; battle objects with their screen points)
//   press WINDOW PATH             clicks a button (PATH: its object path as listed, or the end of it)
//   type WINDOW PATH TEXT         types TEXT into an input field and ends the edit
//   slide WINDOW PATH VALUE       drags a slider (progress bar) to VALUE (0..1)
//   key NAME | down NAME | up NAME   presses and releases a key, or holds or releases it (KeyCode names, e.g. BackQuote)
//   click X Y [right] | move X Y  a mouse click (left, or right button) at a screen point, or the pointer moved there (a drag: move, down
//                                 Mouse0, move, up Mouse0); screen points are pixels from the bottom left (960x540 once the settings are applied)
//   scroll STEPS                  turns the mouse wheel (positive up)
//   touch down|move|up X Y [FINGER]   a finger (0 by default; 1, 2 more fingers at once) lands, slides or lifts at a screen point
//                                 (a drag: down, move, move, up)
//   background | foreground       the program leaves the screen (loses focus, pauses) or comes back
//   pad N connect|disconnect      a pad (joystick) plugged in for Rewired player N (0..3) or unplugged
//   pad N press BUTTON            a button of player N's pad pressed for a frame and released (a JoystickButton name, e.g.
//                                 BottomRow1, the A button)
//   wait SECONDS                  runs frames for that long
//   await WINDOW [SECONDS]        runs frames until that window is shown (at most SECONDS, 30 by default)
//   quit                          ends the program
// Options: --platform NAME (a RuntimePlatform name; LinuxPlayer by default, Android gives the Mobile UI), --data DIR (PlayerPrefs,
// persistent data and cache; ./hostdata by default), --cwd DIR (the working directory, where the game reads local.xml).
// The exit code is 0 when the main menu (Mobile), the main console (desktop) or the main screen (tvOS) was reached with no
// exception logged before it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using MW2.Gameplay.Modules.Input;
using MW2.UI.Other.MainLoader;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;

public sealed class Host {

    public const float FrameTime = 1f / 30f;

    private readonly TextWriter output;
    private readonly Stopwatch clock = Stopwatch.StartNew();
    private double nextFrame;

    /// <summary>Errors and exceptions the game logged, in order.</summary>
    public readonly List<string> errors = new List<string>();
    /// <summary>Exceptions logged before the main menu or main console was reached.</summary>
    public int exceptionsBeforeMain;
    public bool mainReached;

    private Host(TextWriter output) {

        this.output = output;

    }

    public static int Main(string[] args) {

        var host = Start(args, Console.Out);
        var lines = new System.Collections.Concurrent.BlockingCollection<string>();
        var reader = new Thread(() => {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var running = true;
        while (running == true && Headless.QuitRequested == false) {

            if (lines.TryTake(out var line) == true) {

                running = host.Execute(line);

            } else if (lines.IsCompleted == true) {

                break;

            } else {

                host.Frame();

            }

        }

        Headless.ApplicationQuit();
        var ok = (host.mainReached == true && host.exceptionsBeforeMain == 0);
        if (ok == false) Console.Error.WriteLine(host.mainReached == false ? "host: the main menu was not reached" : "host: an exception was logged before the main menu");
        // The player's quit ends the program, whatever threads of the game (its connections) still run.
        Environment.Exit(ok == true ? 0 : 1);
        return (ok == true ? 0 : 1);

    }

    /// <summary>Sets the player up as the options say and shows the first window.</summary>
    public static Host Start(string[] args, TextWriter output) {

        var platform = RuntimePlatform.LinuxPlayer;
        var data = Path.Combine(Directory.GetCurrentDirectory(), "hostdata");
        for (int i = 0; i + 1 < args.Length; i += 2) {

            switch (args[i]) {
                case "--platform": platform = Enum.Parse<RuntimePlatform>(args[i + 1], true); break;
                case "--data": data = Path.GetFullPath(args[i + 1]); break;
                case "--cwd": Directory.SetCurrentDirectory(args[i + 1]); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }

        }

        var host = new Host(output);
        Headless.Platform = platform;
        Headless.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Headless.PlayerPrefsFolder = Path.Combine(data, "prefs");
        Headless.PersistentDataFolder = Path.Combine(data, "persistent");
        Headless.TemporaryCacheFolder = Path.Combine(data, "cache");
        Application.logMessageReceived += host.OnLog;
        WindowSystem.onWindowShowBegin += x => host.output.WriteLine("shown " + x.GetType().Name);
        WindowSystem.onWindowHidden += x => host.output.WriteLine("hidden " + x.GetType().Name);

        // The first scene: the event system with the game's input modules (their Awake sets their instances; the event system runs
        // them all, the touch module included).
        new GameObject("EventSystem", typeof(AdvancedEventSystem), typeof(JoystickInputModule), typeof(MouseInputModule), typeof(TouchInputModule));
        WindowSystem.Show<MainLoaderScreen>();
        host.Frame();
        return host;

    }

    private void OnLog(string condition, string stackTrace, LogType type) {

        if (type != LogType.Error && type != LogType.Exception && type != LogType.Assert) return;
        this.errors.Add(condition);
        if (type == LogType.Exception && this.mainReached == false) ++this.exceptionsBeforeMain;

    }

    /// <summary>Runs one frame, at most 30 a second on the wall clock.</summary>
    public void Frame() {

        var wait = this.nextFrame - this.clock.Elapsed.TotalSeconds;
        if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        this.nextFrame = Math.Max(this.nextFrame, this.clock.Elapsed.TotalSeconds - FrameTime) + FrameTime;
        Headless.Frame(FrameTime);
        if (this.mainReached == false && (WindowSystem.FindOpened<MW2.UI.Mobile.MainMenu.MainMenuScreen>() != null || WindowSystem.FindOpened<MW2.UI.Consoles.MainConsole.MainConsoleScreen>() != null
            || WindowSystem.FindOpened<MW2.UI.TvOS.Main.MainScreen>() != null)) {

            this.mainReached = true;

        }

    }

    public void Frames(float seconds) {

        for (int i = 0, count = (int)Math.Ceiling(seconds / FrameTime); i < count && Headless.QuitRequested == false; ++i) this.Frame();

    }

    /// <summary>Runs frames until the condition holds, for at most that many seconds.</summary>
    public bool RunUntil(Func<bool> condition, float seconds) {

        for (int i = 0, count = (int)Math.Ceiling(seconds / FrameTime); i < count && Headless.QuitRequested == false; ++i) {

            if (condition() == true) return true;
            this.Frame();

        }

        return condition();

    }

    /// <summary>Runs one typed line; false when it asks to quit.</summary>
    public bool Execute(string line) {

        var words = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
        var arguments = (words.Length > 2 ? words[2].Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0]);
        if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal) == true) return true;
        var needs = words[0] switch { "wait" or "await" or "key" or "down" or "up" or "scroll" => 1, "press" or "type" or "click" or "move" or "slide" or "touch" or "pad" => 2, _ => 0 };
        if (words.Length <= needs) {

            this.output.WriteLine("missing argument: " + line);
            return true;

        }
        float x = 0f, y = 30f;
        var point = (words[0] == "click" || words[0] == "move");
        var touch = (words[0] == "touch" ? Array.IndexOf(new[] { "down", "move", "up" }, words[1]) : 0);
        if (touch < 0 || words[0] == "touch" && (arguments.Length < 2 || Number(arguments[0], out x) == false || Number(arguments[1], out y) == false)
            || (words[0] == "wait" || words[0] == "scroll" || point == true) && Number(words[1], out x) == false || point == true && Number(arguments[0], out y) == false
            || words[0] == "slide" && (arguments.Length < 2 || Number(arguments[1], out x) == false)
            || words[0] == "await" && words.Length > 2 && Number(words[2], out y) == false) {

            this.output.WriteLine("not a number: " + line);
            return true;

        }

        try {

            switch (words[0]) {

                case "quit": return false;
                case "list": this.List(); break;
                case "wait": this.Frames(x); break;
                case "await":
                    if (this.RunUntil(() => FindWindow(words[1]) != null, y) == false) this.output.WriteLine("not shown: " + words[1]);
                    break;
                case "press": this.Press(words[1], words[2]); break;
                case "slide":
                    var progress = this.Find<ProgressComponent>(words[1], arguments[0]);
                    if (progress != null) progress.SetValueByUser(x);
                    break;
                case "type":
                    var parts = words[2].Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    this.Type(words[1], parts[0], (parts.Length > 1 ? parts[1] : string.Empty));
                    break;
                case "key": this.Key(words[1], true); this.Frame(); this.Key(words[1], false); this.Frame(); break;
                case "down": this.Key(words[1], true); this.Frame(); break;
                case "up": this.Key(words[1], false); this.Frame(); break;
                case "click":
                    var button = (arguments.Length > 1 && arguments[1] == "right" ? 1 : 0);
                    Headless.MousePosition = new Vector3(x, y, 0f);
                    this.Frame();
                    Headless.SetMouseButton(button, true); this.Frame(); Headless.SetMouseButton(button, false); this.Frame();
                    break;
                case "move": Headless.MousePosition = new Vector3(x, y, 0f); this.Frame(); break;
                case "scroll": Headless.ScrollMouse(x); this.Frame(); break;
                case "touch":
                    // One finger on the screen for a frame: down (it lands), move (it slides there), up (it lifts).
                    var finger = (arguments.Length > 2 && int.TryParse(arguments[2], out var id) == true ? id : 0);
                    Headless.SetTouches(new Touch() { fingerId = finger, position = new Vector2(x, y), phase = new[] { TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended }[touch] });
                    this.Frame();
                    Headless.SetTouches();
                    break;
                case "pad": this.Pad(words[1], arguments); break;
                case "background": Headless.ApplicationFocus(false); Headless.ApplicationPause(true); this.Frame(); break;
                case "foreground": Headless.ApplicationPause(false); Headless.ApplicationFocus(true); this.Frame(); break;
                default: this.output.WriteLine("unknown command: " + words[0]); break;

            }

        } catch (Exception e) {

            // What a click or a key runs may throw: the engine logs it and the player goes on.
            UnityEngine.Debug.LogException(e);

        }

        return true;

    }

    private static bool Number(string text, out float value) {

        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    }

    private void Key(string name, bool pressed) {

        if (Enum.TryParse<KeyCode>(name, true, out var key) == false) {

            this.output.WriteLine("unknown key: " + name);
            return;

        }
        Headless.SetKey(key, pressed);

    }

    /// <summary>A pad of Rewired player N: plugged in, unplugged, or one of its buttons pressed for a frame and released.</summary>
    private void Pad(string number, string[] arguments) {

        var player = (int.TryParse(number, out var id) == true ? Rewired.ReInput.players.GetPlayer(id) : null);
        if (player == null || id == Rewired.ReInput.SYSTEM_PLAYER_ID) {

            this.output.WriteLine("no player " + number);
            return;

        }
        switch (arguments[0]) {

            case "connect": Rewired.ReInput.controllers.PlugJoystick(id); break;
            case "disconnect":
                if (Rewired.ReInput.controllers.UnplugJoystick(id) == false) this.output.WriteLine("no pad " + number);
                break;
            case "press" when arguments.Length > 1:
                if (player.controllers.joystickCount == 0) {

                    this.output.WriteLine("no pad " + number);
                    return;

                }
                player.RaiseAction(arguments[1], Rewired.InputActionEventType.ButtonJustPressed, 1f);
                this.Frame();
                player.RaiseAction(arguments[1], Rewired.InputActionEventType.ButtonJustReleased, 0f);
                break;
            default:
                this.output.WriteLine("unknown pad command: " + string.Join(" ", arguments));
                return;

        }
        this.Frame();

    }

    /// <summary>A shown window by its type name (short or full).</summary>
    public static WindowBase FindWindow(string name) {

        return WindowSystem.GetCurrentList().FindLast(x => x != null && x.IsVisible() == true && (x.GetType().Name == name || x.GetType().FullName == name));

    }

    /// <summary>A button or field of a shown window by its object path as listed, or the end of that path.</summary>
    private T Find<T>(string window, string path) where T : Component {

        var found = FindWindow(window);
        if (found == null) {

            this.output.WriteLine("no shown window " + window);
            return null;

        }

        foreach (var item in found.GetComponentsInChildren<T>(false)) {

            var itemPath = PathOf(item.transform, found.transform);
            if (itemPath == path || itemPath.EndsWith("/" + path, StringComparison.Ordinal) == true) return item;

        }

        this.output.WriteLine("no " + typeof(T).Name + " " + path + " in " + window);
        return null;

    }

    private void Press(string window, string path) {

        var button = this.Find<ButtonComponent>(window, path);
        if (button == null) return;
        // What a click reaches: the engine button's click event, when the button is shown and can be pressed.
        if (button.IsVisible() == false || button.button.IsInteractable() == false) {

            this.output.WriteLine("not pressable: " + path);
            return;

        }
        button.button.onClick.Invoke();
        this.Frame();

    }

    private void Type(string window, string path, string text) {

        var field = this.Find<InputFieldComponent>(window, path);
        if (field == null) return;
        field.SetFocus();
        field.Type(text);
        field.EndEdit();
        this.Frame();

    }

    /// <summary>Prints each shown window with its visible buttons, input fields and texts.</summary>
    public void List() {

        foreach (var window in WindowSystem.GetCurrentList()) {

            if (window == null || window.IsVisible() == false) continue;
            this.output.WriteLine(window.GetType().Name + (WindowSystem.GetCurrentWindow() == window ? " (current)" : string.Empty));
            foreach (var element in window.GetComponentsInChildren<WindowComponent>(false)) {

                if (element.IsVisible() == false && element is MW2.Gameplay.Scene.SceneObject == false) continue;
                var path = PathOf(element.transform, window.transform);
                if (element is ButtonComponent button) {

                    var text = button.GetText();
                    this.output.WriteLine("  button " + path + (string.IsNullOrEmpty(text) ? string.Empty : " \"" + text + "\"") + (button.IsInteractable() == false ? " (disabled)" : string.Empty));

                } else if (element is InputFieldComponent field) {

                    this.output.WriteLine("  field " + path + " \"" + field.GetText() + "\"");

                } else if (element is ProgressComponent progress) {

                    this.output.WriteLine("  slider " + path + " " + progress.GetValueNormalized().ToString(CultureInfo.InvariantCulture));

                } else if (element is MW2.Gameplay.Scene.SceneObject sceneObject) {

                    // What the battle shows: its objects at their screen points, with the text they carry (e.g. a point's units).
                    var text = (sceneObject as MW2.Gameplay.Scene.Point)?.hud?.text;
                    var at = sceneObject.transform.position;
                    var point = sceneObject.info as MW2.Gameplay.Modules.Gameplay.PointInfo;
                    this.output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  object {0} at {1:0} {2:0}{3}{4}", path, at.x, at.y,
                        text == null ? string.Empty : " \"" + text.GetText() + "\"",
                        point == null ? string.Empty : " " + point.GetOwner().info.color + " " + point.baseModule.type + " " + point.baseModule.level));

                } else if (element is TextComponent label && string.IsNullOrEmpty(label.GetText()) == false) {

                    this.output.WriteLine("  text " + path + " \"" + label.GetText() + "\"");

                }

            }

        }

    }

    private static string PathOf(Transform item, Transform root) {

        var path = item.name;
        for (var t = item.parent; t != null && t != root; t = t.parent) path = t.name + "/" + path;
        return path;

    }

}
