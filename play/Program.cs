/*
 * Runs the scene headless as a line-driven loop. The flags set the editor and mobile modes and the
 * stage to start from, then every public EventManager callback gets a listener that prints its
 * name and any value. After loading scene 0 and taking one step, each input line either holds keys
 * and buttons for a number of frames or calls a public method on a live component by reflection,
 * and then prints two status lines. The one-shot sounds and particle counts are cleared after each
 * print, and PlayerPrefs are saved when input ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The host: loads the scene, then runs one step per input line `<frames> [key ...]`, or makes a
// menu's call per line `call <Type> <Method> [argument ...]`, and prints a status line and what the
// scene shows after it. Every EventManager dispatch is printed as it happens.
public static class Program
{
    const string Usage = "usage: <frames> [key ...]  e.g. `30 D`, `1 R`, `10 Mouse0` (keys are Unity KeyCode names; with --mobile also moveLeft, moveRight, swordLeft, swordRight), " +
        "or call <Type> <Method> [argument ...]  e.g. `call AudioManager ToggleMute`, `call CameraController SetIsDynamic false`";

    public static int Main(string[] args)
    {
        // With the invariant culture, the "0.00" formats print a dot, and the parsing in Arg reads
        // a dot as the decimal point.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--editor") Application.isEditor = true;
            else if (args[i] == "--mobile") Application.isMobilePlatform = true;
            else if (args[i] == "--stage" && i + 1 < args.Length) StageManager.s_resetStage = int.Parse(args[++i]);
        // Non-generic callbacks print only their name; any other field is treated as
        // EventCallback<T>, and the matching Listen<T> is built by reflection so the value is
        // printed too.
        foreach (var f in typeof(EventManager).GetFields())
            if (f.GetValue(null) is EventCallback e) e.Register(() => Console.WriteLine("event " + f.Name));
            else typeof(Program).GetMethod(nameof(Listen), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(f.FieldType.GetGenericArguments()[0]).Invoke(null, new[] { f.GetValue(null), f.Name });

        // The builder is registered under build index 0, which the scene reload in RestartGame
        // also uses.
        SceneManager.Register(0, GameScene.Build);
        SceneManager.LoadScene(0);
        // One step runs before the first line is read, so the scene is already running when input
        // starts.
        Engine.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Null separators split on any whitespace, and RemoveEmptyEntries drops repeated
            // spaces.
            var t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var keys = new List<KeyCode>();
            var buttons = new List<HoldButtonUI>();
            int frames = 0;
            if (t.Length > 0 && t[0] == "call")
            {
                if (Call(t)) Status();
                else Console.WriteLine(Usage);
                continue;
            }
            // The frame count must parse and be at least 0; with "0 D" the key is pressed and
            // released without a frame between, so the line only prints status.
            bool ok = t.Length > 0 && int.TryParse(t[0], out frames) && frames >= 0;
            for (int i = 1; ok && i < t.Length; i++)
            {
                var b = Button(t[i].ToLowerInvariant());
                if (b != null) buttons.Add(b);
                else if (char.IsLetter(t[i][0]) && Enum.TryParse(t[i], true, out KeyCode k)) keys.Add(k);
                else ok = false;
            }
            if (!ok)
            {
                Console.WriteLine(Usage);
                continue;
            }
            // Everything on the line is held for all the frames and then released, so "30 D" holds
            // D for exactly 30 steps.
            keys.ForEach(Input.Press);
            buttons.ForEach(b => b.OnPointerDown(null));
            for (int i = 0; i < frames; i++) Engine.Step();
            keys.ForEach(Input.Release);
            buttons.ForEach(b => b.OnPointerUp(null));
            Status();
        }
        // Saving at the end of input keeps settings changed by calls such as ToggleMute.
        PlayerPrefs.Save();
        return 0;
    }

    // Calls the public method of the live component of that type, as a menu button would, with the
    // arguments parsed to the parameters' types and the ones left out taking their defaults.
    static bool Call(string[] t)
    {
        // At least a type and a method are required; the type name is looked up in the assembly
        // that holds Main, and it must be the full name.
        var type = t.Length > 2 ? typeof(Main).Assembly.GetType(t[1]) : null;
        // FindObjectsOfType returns only active objects, so the call goes to the first live one.
        var target = type == null ? null : UnityEngine.Object.FindObjectsOfType(type).FirstOrDefault();
        if (target == null) return false;
        // Overloads are tried in order, and the first whose parameters all resolve is invoked.
        foreach (var m in type.GetMethods().Where(m => m.Name == t[2] && !m.IsStatic && !m.ContainsGenericParameters))
        {
            var ps = m.GetParameters();
            // For a parameter with no token, its default is used if it has one, otherwise
            // Type.Missing; for example `call CameraController SetIsDynamic false` turns "false"
            // into a bool.
            var args = ps.Select((p, i) => i + 3 < t.Length ? Arg(t[i + 3], p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : Type.Missing).ToArray();
            // An overload is skipped if the line has more arguments than it takes or any argument
            // failed to parse.
            if (t.Length - 3 > ps.Length || args.Contains(Type.Missing)) continue;
            m.Invoke(target, args);
            return true;
        }
        return false;
    }

    static object Arg(string s, Type type)
    {
        // Enums match by name without regard to case, and the value must be defined, so a number
        // outside the enum fails.
        if (type.IsEnum) return Enum.TryParse(type, s, true, out var e) && Enum.IsDefined(type, e) ? e : Type.Missing;
        try
        {
            // A failed conversion returns Type.Missing, which makes Call skip this overload.
            return Convert.ChangeType(s, type);
        }
        catch (Exception)
        {
            return Type.Missing;
        }
    }

    /// <summary>
    /// The value is printed through its ToString.
    /// </summary>
    static void Listen<T>(EventCallback<T> e, string name) => e.Register(v => Console.WriteLine($"event {name} {v}"));

    static HoldButtonUI Button(string name)
    {
        var m = MobileControlsUI.Instance;
        // Button names count only with --mobile and a live MobileControlsUI; otherwise the token
        // falls through to the KeyCode parse.
        if (!Application.isMobilePlatform || m == null) return null;
        // The caller lowercases the token, so the cases here are lowercase.
        return name switch { "moveleft" => m._moveLeft, "moveright" => m._moveRight, "swordleft" => m._swordLeft, "swordright" => m._swordRight, _ => null };
    }

    static void Status()
    {
        var pc = PlayerController.Instance;
        var a = pc._playerActor;
        var p = a.transform.position;
        var cp = CheckPointTrigger.s_activeCheckPoint;
        Console.WriteLine($"time={Time.time:0.00} pos=({p.x:0.00},{p.y:0.00}) hp={a._hp}/{a._maxHP} mp={a._mp:0.##}/{a._maxMp:0.##} " +
            $"money={pc._money} potions={pc._potionsCount}/{pc._maxPotions} atk={a._baseAtk} stage={StageManager.Instance._activeStage} " +
            $"checkpoint={(cp ? cp.transform.position.x.ToString("0.##") : "none")} alive={a._isAlive} paused={PauseButtonUI.Instance._isPaused}");

        // What the scene shows and plays: the one-shots and particles are those since the last line.
        var c = Camera.main.transform.position;
        var up = pc._sword.transform.up;
        var sm = StageManager.Instance;
        var music = AudioManager.Instance._bgmSource;
        var sounds = AudioManager.Instance._sfxSource.oneShots;
        var particles = Find<ParticleSystem>().Where(s => s.particleCount > 0).ToArray();
        // The sword angle is measured from straight up, with counterclockwise positive: up (0, 1)
        // gives 0, pointing right (1, 0) gives -90, and pointing left gives 90.
        Console.WriteLine($"shows cam=({c.x:0.0},{c.y:0.0}) sword={(int)Math.Round(Math.Atan2(-up.x, up.y) * 180 / Math.PI)} " +
            $"len={Array.IndexOf(pc._sword._swordSprites, pc._sword._swordSpriteRenderer.sprite)} " +
            $"anim={a._animator._animations.FirstOrDefault(d => d._frames.Contains(a._sprite.sprite))?._name} won={sm._stageComplete} room={sm._dragonRoom.transform.position.x:0.##} " +
            $"enemies={List(Find<BaseEnemyActor>().Where(e => e._isAlive), e => $"{e.transform.position.x:0.0} {e.GetComponent<BaseEnemyController>()._state} {e._hp}hp")} " +
            $"shots={Find<BaseProjectile>().Count(s => s._isAlive)} items={List(Find<MonoBehaviour>().Where(m => m is BaseCollectable || m is ICuttable), m => $"{m.name} {m.transform.position.x:0.#}")} " +
            $"texts={List(Find<TextMesh>().Where(s => (s.GetComponent<CanvasGroup>()?.alpha ?? 1) > 0), s => $"{s.name}: {s.text?.Replace("\n", " / ")}")} " +
            $"music={(music.isPlaying ? $"{music.clip.name} {music.volume:0.###}" : "none")} sounds={List(sounds, s => s.name)} particles={List(particles, s => $"{s.name} {s.particleCount}")}");
        // Clearing here is what limits the next line to what happened after this one.
        sounds.Clear();
        foreach (var s in particles) s.particleCount = 0;
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so templates under the holder never appear in
    /// these lists.
    /// </summary>
    static T[] Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>
    /// An empty sequence prints as "[]".
    /// </summary>
    static string List<T>(IEnumerable<T> items, Func<T, string> show) => "[" + string.Join(", ", items.Select(show)) + "]";
}
