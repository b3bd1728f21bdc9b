/*
 * W is the shared harness: it registers GameScene.Build as scene 0, resets global state, reloads
 * the scene, and advances frames with Engine.Step while simulated keys are held. Tests call Start
 * or Load first. Load releases keys and unhooks events left over from the previous test, which
 * relies on tests running one at a time, so parallelization is disabled for the assembly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class W
{
    /// <summary>
    /// Keys currently pressed through Steps, so that Load can release any still held.
    /// </summary>
    static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
    /// <summary>
    /// Unregister actions for handlers added by Log. The next Load runs and clears them.
    /// </summary>
    static readonly List<System.Action> s_unhook = new List<System.Action>();
    static W() => SceneManager.Register(0, GameScene.Build);

    public static PlayerController Pc => PlayerController.Instance;
    public static PlayerActor P => Pc._playerActor;
    public static AudioManager Am => AudioManager.Instance;
    /// <summary>
    /// Returns the first enemy whose weapon being a BaseProjectileLauncher matches ranged. First
    /// throws if there is none.
    /// </summary>
    public static BaseEnemyActor Enemy(bool ranged = false) => BaseEntity.s_allEntities.OfType<BaseEnemyActor>().First(e => e._weapon is BaseProjectileLauncher == ranged);
    public static float X => P.transform.position.x;
    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    /// <summary>
    /// Name of the most recent one-shot clip, or null when none has played.
    /// </summary>
    public static string LastSfx => Am._sfxSource.oneShots.LastOrDefault()?.name;

    public static void Load(int stage = 0, bool editor = true, bool mobile = false)
    {
        foreach (var k in s_held) Input.Release(k);
        s_held.Clear();
        s_unhook.ForEach(u => u());
        s_unhook.Clear();
        // Destroys the existing audio manager and runs a frame so the destruction takes effect
        // before the reload.
        if (Am) { Object.Destroy(Am.gameObject); Engine.Step(); }
        StageManager.s_resetStage = stage;
        Time.timeScale = 1;
        PlayerPrefs.DeleteAll();
        Application.isEditor = editor;
        Application.isMobilePlatform = mobile;
        // A fixed seed makes random outcomes identical in every test.
        Random.InitState(1);
        SceneManager.LoadScene(0);
        Engine.Step();
    }

    public static void Start(int stage = 0, bool editor = true, bool mobile = false)
    {
        Load(stage, editor, mobile);
        // Start runs one more frame after loading.
        Engine.Step();
    }

    public static void Steps(int n, params KeyCode[] keys)
    {
        // Keys stay held for all n frames and are released afterwards. For example, Steps(200,
        // KeyCode.D) walks right for 200 frames.
        foreach (var k in keys) { Input.Press(k); s_held.Add(k); }
        for (int i = 0; i < n; i++) Engine.Step();
        foreach (var k in keys) { Input.Release(k); s_held.Remove(k); }
    }

    public static void Tap(params KeyCode[] keys) => Steps(1, keys);

    public static void Put(float x, float y = 0.8f) => Pc.TeleportPlayer(new Vector3(x, y));

    public static List<T> Log<T>(EventCallback<T> e)
    {
        var l = new List<T>();
        System.Action<T> a = l.Add;
        e.Register(a);
        s_unhook.Add(() => e.Unregister(a));
        return l;
    }

    public static List<int> Log(EventCallback e)
    {
        var l = new List<int>();
        System.Action a = () => l.Add(0);
        e.Register(a);
        s_unhook.Add(() => e.Unregister(a));
        return l;
    }

    /// <summary>
    /// True when the renderer's current sprite is any frame of d.
    /// </summary>
    public static bool Shows(SpriteAnimator a, SpriteAnimData d) => d._frames.Contains(a._renderer.sprite);
}
