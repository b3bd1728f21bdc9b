using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The host: loads the scene, then runs one step per input line `<frames> [key ...]` and prints a
// status line after it. Every EventManager dispatch is printed as it happens.
public static class Program
{
    const string Usage = "usage: <frames> [key ...]  e.g. `30 D`, `1 R`, `10 Mouse0` (keys are Unity KeyCode names; with --mobile also moveLeft, moveRight, swordLeft, swordRight)";

    public static int Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--editor") Application.isEditor = true;
            else if (args[i] == "--mobile") Application.isMobilePlatform = true;
            else if (args[i] == "--stage" && i + 1 < args.Length) StageManager.s_resetStage = int.Parse(args[++i]);
        foreach (var f in typeof(EventManager).GetFields())
            if (f.GetValue(null) is EventCallback e) e.Register(() => Console.WriteLine("event " + f.Name));
            else typeof(Program).GetMethod(nameof(Listen), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(f.FieldType.GetGenericArguments()[0]).Invoke(null, new[] { f.GetValue(null), f.Name });

        SceneManager.Register(0, GameScene.Build);
        SceneManager.LoadScene(0);
        Engine.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var keys = new List<KeyCode>();
            var buttons = new List<HoldButtonUI>();
            int frames = 0;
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
            keys.ForEach(Input.Press);
            buttons.ForEach(b => b.OnPointerDown(null));
            for (int i = 0; i < frames; i++) Engine.Step();
            keys.ForEach(Input.Release);
            buttons.ForEach(b => b.OnPointerUp(null));
            Status();
        }
        PlayerPrefs.Save();
        return 0;
    }

    static void Listen<T>(EventCallback<T> e, string name) => e.Register(v => Console.WriteLine($"event {name} {v}"));

    static HoldButtonUI Button(string name)
    {
        var m = MobileControlsUI.Instance;
        if (!Application.isMobilePlatform || m == null) return null;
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
    }
}
