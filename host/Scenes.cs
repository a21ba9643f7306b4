// The scenes MainMenu and Jungle and their prefabs, built in code from src/'s classes with the names,
// tags, layers and links that the scripts look up, as Unity's scene and prefab files would hold them.
// Art is placeholder: blank audio clips and plain story texts.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Used both as GameObject.layer values and as bit positions in masks: 1 &lt;&lt; GoodGuys | 1
    /// &lt;&lt; Enemies is 512 + 1024 = 1536.
    /// </summary>
    public const int Player = 8, GoodGuys = 9, Enemies = 10, Obstacle = 11;

    /// <summary>The game's settings: its layers and its two scenes.</summary>
    public static void Register()
    {
        // Each name sits at its layer's index, so LayerMask.NameToLayer("Enemies") gives 10, and a
        // name not set here gives -1.
        LayerMask.layers[0] = "Default";
        LayerMask.layers[Player] = "Player";
        LayerMask.layers[GoodGuys] = "GoodGuys";
        LayerMask.layers[Enemies] = "Enemies";
        LayerMask.layers[Obstacle] = "Obstacle";
        // Only the builders are stored; a scene is built when a LoadScene for its name takes
        // effect at the end of a frame, after the objects not kept are removed.
        SceneManager.scenes["MainMenu"] = MainMenu;
        SceneManager.scenes["Jungle"] = Jungle;
    }

    public static void MainMenu()
    {
        var camera = Make("Main Camera", null, 0, 0, -10);
        // Camera.main returns only an enabled camera tagged MainCamera, so the tag is needed.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<MainMenuCameraFollow>();
        var music = Make("BackGroundMusic");
        // playOnAwake makes the menu theme play in the first frame that finds this source.
        Sound(music, Clip("menu theme", 8)).playOnAwake = true;
        var player = music.AddComponent<BackGroundMusic>();
        player.introClip = Clip("intro", 5);
        player.panicClip = Clip("panic", 6);
        player.battleClip = Clip("battle", 7);
        Sound(Make("IntroPlotStory"), Clip("intro story", 4)).playOnAwake = true;
        Label("Highscore", null);
        Make("Menu").AddComponent<MaineMenuButtonManager>();
        // Built 2000 units above the origin, so Program.Status leaves its story pages out of what
        // a player sees.
        var plot = Make("Plot", null, 0, 2000, 0, typeof(RectTransform));
        // Six labels, Part0 to Part5, each a child of Plot, kept in index order.
        plot.AddComponent<PlotCtrl>().plots = Enumerable.Range(0, 6)
            .Select(i => Label("Part" + i, plot.transform, "Story part " + i + ": a page of the villain's past.").transform).ToArray();
    }

    public static void Jungle()
    {
        // A 60 by 1 box centred at y -0.5 has its top at y 0, where the villain, 2 high and placed
        // at y 1, stands.
        Box(Make("Ground", null, 0, -0.5f), 60, 1);
        Make("HellPoint", null, 0, -10);
        Make("Spawns");
        Make("GameController").AddComponent<GameController>();

        var canvas = Make("Canvas").transform;
        // Animators given no states ignore every trigger and always report Idle.
        Label("Score", canvas).gameObject.AddComponent<Animator>();
        Make("Darken", canvas).AddComponent<Animator>();
        Label("PlotRecive", canvas);
        var gameOver = Make("GameOverMenu", canvas);
        gameOver.AddComponent<Animator>();
        var texts = Make("Texts", gameOver.transform).transform;
        Label("Highscore", texts);
        Label("Yourscore", texts);

        // Program.Status finds the villain by this exact name.
        var villain = Make("Villian", null, 0, 1);
        villain.tag = "Villian";
        villain.layer = Player;
        villain.AddComponent<Rigidbody2D>().mass = 5;
        Box(villain, 1, 2);
        var body = Make("Body", villain.transform);
        var animator = body.AddComponent<Animator>();
        // Attack lasts 0.4 s, 20 frames at normal speed, and at 0.2 s sends HitTouch to the
        // scripts on Body, which is why HitMoment goes on Body below.
        animator.AddState("Attack", "Attack", 0.4f, (0.2f, "HitTouch"));
        // Hidden lasts 3 s with no events; then the animator falls back to its default state.
        animator.AddState("Hide", "Hidden", 3);
        var alive = villain.AddComponent<AliveObject>();
        alive.animator = animator;
        villain.AddComponent<MovementCtrl>().movementSpeed = 0.1f;
        var combat = villain.AddComponent<CombatCtrl>();
        combat.attackLayers = 1 << GoodGuys | 1 << Enemies;
        combat.attackSpeed = 0.5f;
        var player = villain.AddComponent<PlayerCtrl>();
        player.gmOverMenu = gameOver.transform;
        // Wired in code, as a scene file's event links would be.
        alive.onTakingDmg.AddListener(player.OnTakeDmg);
        villain.AddComponent<ScoreManager>().score = 100;
        body.AddComponent<HitMoment>().combatCtrl = combat;
        var voice = Make("Voice", villain.transform);
        Sound(voice, null);
        var lines = voice.AddComponent<VillianVoice>();
        lines.laugh = Clip("laugh", 2);
        lines.lowHealth = Clip("low on souls", 2);
        lines.dontUDare = Clip("don't you dare", 2);
        lines.dontScare = Clip("you don't scare me", 2);
        lines.feebleEfforts = Clip("feeble efforts", 2);
        lines.onAttack = new[] { Clip("take this", 1), Clip("die", 1) };
        lines.afterKill = new[] { Clip("one more soul", 2), Clip("too easy", 2) };
        lines.randomQuotes = new[] { Clip("the jungle is mine", 3), Clip("i hunger", 3) };
        Make("Light", villain.transform).AddComponent<Light>().intensity = 20;

        var rig = Make("CameraRig");
        rig.AddComponent<CameraFollow>().target = villain.transform;
        // Local position (0, 1, -10) under the rig: the camera sits 1 above the rig and 10 behind
        // the scene plane.
        var camera = Make("Main Camera", rig.transform, 0, 1, -10);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<Animator>();

        // One prefab, shared by both villager spawners.
        var villager = Villager();
        // After the x position come spawn interval 2, chance 70 and maximum count 4; villagers
        // come from x 12 and -12, enemies from 15 and -15.
        AddSpawner("SpawnerGoodGuysR", 12, villager, 2, 70, 4);
        AddSpawner("SpawnerGoodGuysL", -12, villager, 2, 70, 4);
        // HellHound: 60 hp and no armor; Skeleton: 100 hp, 50 armor, plus the skeleton's extra
        // sounds and die action.
        AddSpawner("SpawnerHellHound", 15, Enemy("HellHound", 60, 0, false), 6, 30, 1);
        AddSpawner("SpawnerSkeleton", -15, Enemy("Skeleton", 100, 50, true), 6, 30, 1);
    }

    static GameObject Villager()
    {
        // Prefabs stay out of the scene list, so they get no frames or messages themselves.
        var soul = GameObject.Prefab("Soul");
        Box(soul, 0.5f, 0.5f).isTrigger = true;
        soul.AddComponent<SoulCtrl>().speed = new Vector2(0.01f, 0.01f);
        Make("Glow", soul.transform).AddComponent<Animator>();

        var villager = GameObject.Prefab("GoodGuy");
        villager.layer = GoodGuys;
        villager.AddComponent<Rigidbody2D>().mass = 5;
        Box(villager, 1, 2);
        Sound(villager, Clip("villager cry", 1));
        var alive = villager.AddComponent<AliveObject>();
        alive.animator = Make("Body", villager.transform).AddComponent<Animator>();
        villager.AddComponent<MovementCtrl>().movementSpeed = 0.04f;
        var ai = villager.AddComponent<GoodGuyAI>();
        ai.soulPrefa = soul;
        alive.onGotKilled.AddListener(ai.OnGoodGuyGotKilled);
        alive.onDieAction.AddListener(ai.OnGoodGuyDie);
        return villager;
    }

    static GameObject Enemy(string name, float hp, float armor, bool skeleton)
    {
        var enemy = GameObject.Prefab(name);
        enemy.layer = Enemies;
        enemy.AddComponent<Rigidbody2D>().mass = 5;
        Box(enemy, 1, 1.5f);
        Sound(enemy, Clip(name + " attack", 1));
        var body = Make("Body", enemy.transform);
        var animator = body.AddComponent<Animator>();
        // Both skeleton events fire in the frame whose clock crosses 0.3 s, HitTouch first, and go
        // to Body, where HitMoment and SkeletonAnimSounds sit.
        animator.AddState("Attack", "Attack", 0.6f, skeleton
            ? new[] { (0.3f, "HitTouch"), (0.3f, "PlayAxeHit") }
            : new[] { (0.3f, "HitTouch") });
        var alive = enemy.AddComponent<AliveObject>();
        alive.animator = animator;
        alive.maxHp = hp;
        alive.armor = armor;
        enemy.AddComponent<MovementCtrl>().movementSpeed = 0.03f;
        var combat = enemy.AddComponent<CombatCtrl>();
        combat.attackLayers = 1 << Player;
        var ai = enemy.AddComponent<Enemy>();
        body.AddComponent<HitMoment>().combatCtrl = combat;
        alive.onGotKilled.AddListener(alive.DefaultOnKilledAction);
        // The cast gives the conditional one delegate type for its two method groups; skeletons
        // vanish through Enemy.InstantDisappear, hounds take the default die action.
        alive.onDieAction.AddListener(skeleton ? ai.InstantDisappear : (UnityAction)alive.DefaultDieAction);
        if (skeleton)
        {
            var sounds = body.AddComponent<SkeletonAnimSounds>();
            // These sources go on the enemy root beside the attack sound, so a skeleton carries
            // three.
            sounds.footStep = Sound(enemy, Clip("footstep", 0.2f));
            sounds.axeClash = Sound(enemy, Clip("axe clash", 0.5f));
            // Walk replaces Idle as the looping state: 1 s long with PlayFootStep at 0.5 s, so one
            // footstep a second while no triggered state runs.
            animator.SetDefault("Walk", 1, (0.5f, "PlayFootStep"));
        }
        return enemy;
    }

    static void AddSpawner(string name, float x, GameObject prefab, float interval, float chance, float count)
    {
        var spawner = Make(name, null, x, 1).AddComponent<Spawner>();
        spawner.prefab = prefab;
        spawner.spawnInterval = interval;
        spawner.spawnChance = chance;
        spawner.maxCount = count;
        // Chance and count growth are the same for every spawner.
        spawner.chanceGrowth = 2;
        spawner.countGrowth = 0.05f;
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, params Type[] components)
    {
        var go = new GameObject(name, components);
        // The parent is set first so the position below is local to it.
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Mono at 1000 samples a second, so the length comes back as the seconds given: 0.2 s gives
    /// 200 samples and a length of 0.2.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    static AudioSource Sound(GameObject go, AudioClip clip)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static BoxCollider2D Box(GameObject go, float width, float height)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }
}
