// One test a job, through the scenes that host/ builds, then the rules the jobs rest on.
// The engine stand-in keeps static state, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    /// <summary>
    /// Each test gets its own prefs file under a fresh name, so saved highscores and story parts
    /// never carry over to another test.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// The audio and Game Over lines that the tests match on are read from this captured console
    /// output.
    /// </summary>
    public GameTests() => Console.SetOut(output);

    public void Dispose()
    {
        File.Delete(prefs);
        // Standard output is put back with AutoFlush so that later writes are not left in a
        // buffer.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    string Launch(string saved = "")
    {
        // The saved text goes into the file before Program.Start reads it; each line is a key, a
        // tab and a value, such as highscore and 42.
        File.WriteAllText(prefs, saved);
        Program.Start(prefs);
        return Program.Status();
    }

    /// <summary>Starts a run from the menu; a calm one has no spawns and no soul drain.</summary>
    void Jungle(bool calm = true, string saved = "")
    {
        Launch(saved);
        Program.Command("start");
        if (!calm) return;
        foreach (var s in Object.FindObjectsOfType<Spawner>()) s.maxCount = s.countGrowth = 0;
        ScoreManager.controller.scorePerDeltaT = ScoreManager.controller.scoreAddPeriodic = 0;
    }

    /// <summary>
    /// The frame count is divided by Time.timeScale, so at the 0.5 scale left after a game over the
    /// same wait runs twice as many frames.
    /// </summary>
    static void Wait(float seconds) => Program.Run((int)Math.Round(seconds / Engine.frame / Time.timeScale));

    static PlayerCtrl Villain => Object.FindObjectOfType<PlayerCtrl>();

    static GameObject Spawn(string spawner, float x, int facing = 1)
    {
        // The spawner's prefab is copied directly so that the test sets the position and facing
        // itself; the one frame run before returning lets the copy update once.
        var go = Object.Instantiate(GameObject.Find(spawner).GetComponent<Spawner>().prefab);
        go.transform.position = new Vector3(x, 1);
        MovementCtrl.RotateObj(go.transform, facing);
        if (go.GetComponent<GoodGuyAI>()) go.GetComponent<GoodGuyAI>().direction = facing;
        Program.Run(1);
        return go;
    }

    static void GameOver()
    {
        // Taking 1000 souls at once ends the run; after the wait the tests find the time scale at
        // 0.5 and the game-over status.
        ScoreManager.controller.RecivePoints(-1000);
        Wait(1.6f);
    }

    [Fact]
    public void MainMenuShowsHighscoreAndResumesMusicAfterTheIntro()
    {
        // The music is still paused at 3.8 seconds and the menu theme is on by 4.1, so the resume
        // after the intro falls between the two.
        Assert.Contains("\"Highscore: 42s\"", Launch("highscore\t42"));
        Assert.EndsWith("[audio] IntroPlotStory: intro story\n[audio] BackGroundMusic: paused\n", output.ToString());
        Wait(3.8f);
        Assert.EndsWith("paused\n", output.ToString());
        Wait(0.3f);
        Assert.EndsWith("[audio] BackGroundMusic: menu theme\n", output.ToString());
    }

    [Fact]
    public void StoryShowsTheSavedPartsAndBackHidesThem()
    {
        // Parts 0, 1 and 4 are saved, so part 2 must stay hidden.
        Launch("plots\t 0 1 4");
        var shown = Program.Command("story");
        Assert.Contains("Story part 0:", shown);
        Assert.Contains("Story part 1:", shown);
        Assert.Contains("Story part 4:", shown);
        Assert.DoesNotContain("Story part 2:", shown);
        Assert.DoesNotContain("Story part", Program.Command("back"));
    }

    [Fact]
    public void ScenesFlowFromMenuToJungleAndBackKeepingOneMusicPlayer()
    {
        Launch();
        // This player must be the single one left after two runs and a return to the menu, so
        // scene loads neither destroy it nor make a second.
        var music = Object.FindObjectOfType<BackGroundMusic>();
        Assert.StartsWith("Jungle", Program.Command("start"));
        GameOver();
        Assert.Equal(0.5f, Time.timeScale);
        Assert.StartsWith("Jungle", Program.Command("restart"));
        Assert.Equal(1, Time.timeScale);
        Assert.False(Villain.isEndGame);
        GameOver();
        Assert.StartsWith("MainMenu", Program.Command("menu"));
        Assert.Equal(1, Time.timeScale);
        Assert.Same(music, Object.FindObjectsOfType<BackGroundMusic>().Single());
    }

    [Fact]
    public void AnotherTrackFollowsWhenTheMusicEnds()
    {
        Launch();
        Wait(8.1f);
        Assert.Matches(@"BackGroundMusic: (intro|panic|battle)\n", output.ToString());
    }

    [Fact]
    public void VillainMovesByAxisAndMouseAndTheCameraFollows()
    {
        Jungle();
        var villain = Villain.transform;
        // Ten steps right move the villain 1 unit and five steps left take it back to 0.5 with its
        // x scale turned negative; the mouse command then moves it a unit right and turns it back.
        Program.Command("right 10");
        Assert.Equal(1, villain.position.x, 3);
        Program.Command("left 5");
        Assert.Equal(0.5f, villain.position.x, 3);
        Assert.True(villain.localScale.x < 0);
        Program.Command("mouse 800 10");
        Assert.Equal(1.5f, villain.position.x, 3);
        Assert.True(villain.localScale.x > 0);
        Wait(1);
        Assert.Equal(1.5f, Object.FindObjectOfType<CameraFollow>().transform.position.x, 1);
        // The wall needs the obstacle layer because Raycast only meets colliders whose layer bit
        // is in the mask; its default 1 by 1 box spans x 3.5 to 4.5.
        var wall = new GameObject("Wall") { layer = Scenes.Obstacle };
        wall.AddComponent<BoxCollider2D>();
        wall.transform.position = new Vector3(4, 1);
        Assert.Equal(1.5f, villain.GetComponent<MovementCtrl>().DistToFrontObstacle(), 3);
    }

    [Fact]
    public void HiddenVillainIsNeitherFledNorAttacked()
    {
        Jungle();
        Program.Command("hide");
        // With the villain hidden, a villager 3 units right facing left and a hound 2 units left
        // stay calm: half a second later fearTime is still -1 and the hound is not attacking.
        Assert.True(Villain.IsHidden());
        var villager = Spawn("SpawnerGoodGuysR", 3, -1).GetComponent<GoodGuyAI>();
        var enemy = Spawn("SpawnerHellHound", -2).GetComponent<Enemy>();
        Wait(0.5f);
        Assert.Equal(-1, villager.fearTime);
        Assert.False(enemy.isAttacking);
    }

    [Fact]
    public void StrikeHitsEveryTargetInRangeOnceTheCooldownHasPassed()
    {
        Jungle();
        var near = Spawn("SpawnerGoodGuysR", 0.8f).GetComponent<AliveObject>();
        var skeleton = Spawn("SpawnerSkeleton", 1.2f).GetComponent<AliveObject>();
        var behind = Spawn("SpawnerGoodGuysR", -1.2f).GetComponent<AliveObject>();
        void Strike()
        {
            // Both targets are put back and stopped before each strike, since the last hit knocked
            // them away.
            foreach (var (target, x) in new[] { (near, 0.8f), (skeleton, 1.2f) })
                (target.transform.position, target.GetComponent<Rigidbody2D>().velocity) = (new Vector3(x, 1), Vector2.zero);
            Program.Command("attack");
            Wait(0.3f);
        }
        Strike();
        // The first strike takes 30 from the villager and 20 from the skeleton and spares the one
        // behind; a strike 0.3 seconds later does nothing, and one a second after that hits both
        // again.
        Assert.Equal(new[] { 70f, 80f, 100f }, new[] { near.hp, skeleton.hp, behind.hp });
        Strike();
        Assert.Equal(70, near.hp);
        Wait(1);
        Strike();
        Assert.Equal(new[] { 40f, 60f }, new[] { near.hp, skeleton.hp });
    }

    [Fact]
    public void VillagerFleesAndCalmsAndDiesIntoASoul()
    {
        Jungle();
        var villager = Spawn("SpawnerGoodGuysR", 4, -1);
        var ai = villager.GetComponent<GoodGuyAI>();
        // A villager spawned 4 units right and facing the villain starts afraid, runs 2 units (25
        // times 0.08) right in half a second and is calm two seconds after spawning.
        Assert.True(ai.fearTime >= 0);
        float x = villager.transform.position.x;
        Wait(0.5f);
        Assert.Equal(x + 25 * 0.08f, villager.transform.position.x, 2);
        Wait(1.5f);
        Assert.Equal(-1, ai.fearTime);

        var victim = Spawn("SpawnerGoodGuysR", 1).GetComponent<AliveObject>();
        // With 10 hp the victim dies from one attack: it cries and loses its collider at once, but
        // is destroyed and leaves its soul, near y 1, only three seconds later.
        victim.hp = 10;
        Program.Command("attack");
        Wait(0.3f);
        Assert.Contains("[audio] GoodGuy(Clone): villager cry", output.ToString());
        Assert.False(victim.GetComponent<Collider2D>().enabled);
        Assert.Empty(Object.FindObjectsOfType<SoulCtrl>());
        Wait(3);
        Assert.False(victim);
        Assert.Equal(1, Object.FindObjectsOfType<SoulCtrl>().Single().transform.position.y, 0);
    }

    [Fact]
    public void CollectedSoulPaysAndBrightensAndAnUncollectedOneFades()
    {
        Jungle();
        var soulPrefab = GameObject.Find("SpawnerGoodGuysR").GetComponent<Spawner>().prefab.GetComponent<GoodGuyAI>().soulPrefa;
        var light = Villain.GetComponentInChildren<Light>();
        float intensity = light.intensity;
        var far = Object.Instantiate(soulPrefab);
        far.transform.position = new Vector3(-10, 1);
        // Within 0.1 seconds the soul on the villain is collected, giving a score of 110 and a
        // light 2 brighter; the one at x -10 is still there at 2.2 seconds, gone by 7.2, and never
        // pays.
        Object.Instantiate(soulPrefab).transform.position = new Vector3(0, 1);
        Wait(0.1f);
        Assert.Equal(110, ScoreManager.controller.score);
        Assert.Equal(intensity + 2, light.intensity, 3);
        Wait(2.1f);
        Assert.Same(far.GetComponent<SoulCtrl>(), Object.FindObjectsOfType<SoulCtrl>().Single());
        Wait(5);
        Assert.Empty(Object.FindObjectsOfType<SoulCtrl>());
        Assert.Equal(110, ScoreManager.controller.score);
    }

    [Fact]
    public void EnemyInRangeStrikesTheVillainForSouls()
    {
        Jungle();
        var enemy = Spawn("SpawnerHellHound", -2.5f).GetComponent<Enemy>();
        // A hound 2.5 units left is attacking within 1.5 seconds; its strikes cost souls, leaving
        // 65 to 84, but no health.
        Wait(1.5f);
        Assert.True(enemy.isAttacking);
        Assert.InRange(ScoreManager.controller.score, 65, 84);
        Assert.True(Villain.GetComponent<AliveObject>().hp >= 100);
    }

    [Fact]
    public void SoulsDrainFasterEachSecondAndTheRunEndsAtZero()
    {
        Jungle();
        var score = ScoreManager.controller;
        (score.scorePerDeltaT, score.scoreAddPeriodic) = (-1, -0.005f);
        float before = score.score;
        Wait(1);
        float first = before - score.score;
        Wait(1);
        Assert.Equal(1, first, 3);
        Assert.Equal(1.005f, before - first - score.score, 3);
        // From 1.5 souls the next second costs about 1.01 and leaves 0.49 with the run going; the
        // one after would go below zero, so the score stops at 0 and the run ends.
        score.score = 1.5f;
        Wait(1);
        Assert.False(Villain.isEndGame);
        Wait(1);
        Assert.True(Villain.isEndGame);
        Assert.Equal(0, score.score);
    }

    [Fact]
    public void GameOverSavesANewBestWithAStoryPartAndKeepsAHigherOne()
    {
        // With parts 0 and 1 saved and no highscore, a 3-second run is a new best: 3 is saved, one
        // of parts 2 to 5 unlocks and the saved list grows to three.
        Jungle(saved: "plots\t 0 1");
        Wait(3);
        GameOver();
        var status = Program.Status();
        Assert.Contains("\"Highscore: 3s\" | \"Your score: 3s\"", status);
        Assert.Matches("You've discovered the [2-5] part of the story", status);
        Assert.DoesNotContain("dark souls", status);
        Assert.Equal(3, PlayerPrefs.GetInt("highscore"));
        Assert.Equal(3, PlayerPrefs.GetString("plots").Split(' ', StringSplitOptions.RemoveEmptyEntries).Length);

        // Against a saved best of 1000 the same run unlocks nothing and leaves the plots line in
        // the file unchanged.
        Jungle(saved: "highscore\t1000\nplots\t 0 1");
        Wait(3);
        GameOver();
        status = Program.Status();
        Assert.Contains("\"Highscore: 1000s\" | \"Your score: 3s\"", status);
        Assert.DoesNotContain("discovered", status);
        Assert.Equal(" 0 1", File.ReadAllLines(prefs).Single(l => l.StartsWith("plots")).Split('\t')[1]);
    }

    [Fact]
    public void SpawnersAddFacingTheVillainUpToTheirCount()
    {
        Jungle();
        foreach (var name in new[] { "SpawnerGoodGuysR", "SpawnerHellHound" })
        {
            var spawner = GameObject.Find(name).GetComponent<Spawner>();
            (spawner.maxCount, spawner.spawnChance, spawner.chanceGrowth) = (1, 100, 0);
        }
        Wait(1.1f);
        var spawns = GameObject.Find("Spawns").transform;
        Assert.Equal(2, spawns.childCount);
        Assert.Equal(-1, spawns.GetChild(0).GetComponent<GoodGuyAI>().direction);
        Assert.True(spawns.GetChild(1).localScale.x < 0);
        Wait(6);
        Assert.Equal(2, spawns.childCount);
    }

    [Fact]
    public void WhateverFallsBelowHellPointIsDestroyed()
    {
        Jungle();
        var villager = Spawn("SpawnerGoodGuysR", 40);
        Wait(1);
        Assert.True(villager);
        Wait(1);
        Assert.False(villager);
    }

    [Fact]
    public void DamageIsCutByArmourAndKnocksBackOnlySurvivors()
    {
        Jungle();
        var survivor = Spawn("SpawnerSkeleton", 5).GetComponent<AliveObject>();
        var killed = Spawn("SpawnerGoodGuysR", -5).GetComponent<AliveObject>();
        // The skeleton hit for 30 keeps 80 hp and is pushed toward negative x; the villager hit
        // for 300 stops at 0 hp and is not pushed.
        survivor.TakeDamage(30, -1);
        killed.TakeDamage(300, 1);
        Assert.Equal(80, survivor.hp);
        Assert.True(survivor.GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.Equal(0, killed.hp);
        Assert.Equal(0, killed.GetComponent<Rigidbody2D>().velocity.x);
    }

    [Fact]
    public void KilledEventComesAtOnceAndTheDieEventOnceAfterTheCorpseTime()
    {
        Jungle();
        var go = new GameObject("Dummy");
        // A kinematic body is skipped by the physics step, so the dummy neither falls nor moves.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        var alive = go.AddComponent<AliveObject>();
        alive.animator = go.AddComponent<Animator>();
        int killed = 0, died = 0;
        alive.onGotKilled.AddListener(() => killed++);
        alive.onDieAction.AddListener(() => died++);
        Program.Run(1);
        alive.TakeDamage(1000, 1);
        Program.Run(1);
        // The killed event fires within a frame of the fatal hit; the die event is still missing
        // 0.1 seconds short of corpseTime and has come once two seconds later.
        Assert.Equal((1, 0), (killed, died));
        Wait(AliveObject.corpseTime - 0.1f);
        Assert.Equal((1, 0), (killed, died));
        Wait(2);
        Assert.Equal((1, 1), (killed, died));
    }

    [Fact]
    public void VoiceKeepsItsCooldownsAndNeverRepeatsAClip()
    {
        Jungle();
        var voice = Villain.GetComponentInChildren<VillianVoice>();
        var source = voice.GetComponent<AudioSource>();
        Wait(2.9f);
        // At 2.9 seconds the laugh is refused and at 3.1 the low-health clip is too, yet
        // PlayWithPriority then plays the laugh.
        voice.PlayWithPriority(voice.laugh);
        Assert.Null(source.clip);
        Wait(0.2f);
        voice.TryToSetClip(voice.lowHealth);
        Assert.Null(source.clip);
        voice.PlayWithPriority(voice.laugh);
        Assert.Same(voice.laugh, source.clip);
        Wait(5.1f);
        float last = voice.lastTimePlayed;
        // Five seconds on, the same laugh neither plays nor changes lastTimePlayed, while a
        // different clip is taken.
        voice.TryToSetClip(voice.laugh);
        voice.PlayWithPriority(voice.laugh);
        Assert.Equal(last, voice.lastTimePlayed);
        voice.TryToSetClip(voice.lowHealth);
        Assert.Same(voice.lowHealth, source.clip);
    }

    [Fact]
    public void RandomPlotUnlocksEachPartOnceThenGivesMinusOne()
    {
        Launch();
        // With no save the list starts with parts 0 and 1, and part 3 added twice is stored once.
        PlotCtrl.AddPlotIndex(3);
        PlotCtrl.AddPlotIndex(3);
        Assert.Equal(" 0 1 3", PlayerPrefs.GetString("plots"));
        // The three random unlocks are the parts left, 2, 4 and 5, in any order; after that the
        // call gives -1.
        var unlocked = Enumerable.Range(0, 3).Select(_ => PlotCtrl.AddRandomPlot()).OrderBy(p => p);
        Assert.Equal(new[] { 2, 4, 5 }, unlocked);
        Assert.Equal(-1, PlotCtrl.AddRandomPlot());
    }

    [Fact]
    public void FearEndsOnlyOutOfRangeAndPastTheMaxTimeInFear()
    {
        Jungle();
        var ai = Spawn("SpawnerGoodGuysR", 3).GetComponent<GoodGuyAI>();
        var villain = Villain.GetComponent<AliveObject>();
        ai.StartRunningFromVillian(villain);
        // The villain leaves range at once, yet fear lasts past half a second and has ended by
        // 1.1, so leaving range alone does not end it early.
        villain.transform.position = new Vector3(-20, 1);
        Wait(0.5f);
        Assert.True(ai.fearTime >= 0);
        Wait(0.6f);
        Assert.Equal(-1, ai.fearTime);

        ai.runningSpeedMult = 0;
        ai.StartRunningFromVillian(villain);
        // At zero speed the villager stays 3 units from the villain, so it is still afraid after
        // 1.5 seconds, past the max time, and calms within a frame of the villain leaving.
        villain.transform.position = ai.transform.position - new Vector3(3, 0);
        Wait(1.5f);
        Assert.True(ai.fearTime > 1);
        villain.transform.position = new Vector3(-20, 1);
        Program.Run(1);
        Assert.Equal(-1, ai.fearTime);
    }

    [Fact]
    public void RunEndsOnceWhenAHitAndTheDrainBothEndIt()
    {
        Jungle();
        var score = ScoreManager.controller;
        (score.score, score.scorePerDeltaT) = (1, -1);
        Villain.GetComponent<AliveObject>().TakeDamage(30, 1);
        Wait(2);
        Assert.Equal(0.5f, Time.timeScale);
        // The one-soul drain and the 30-point hit can both end the run, yet the log holds a single
        // Game Over line.
        Assert.Single(output.ToString().Split('\n'), l => l == "Game Over");
    }
}
