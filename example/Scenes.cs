/*
 * Builds each scene in code at load time. Start subscribes Build to sceneLoaded and loads the
 * first scene, and Build picks Logo, Title or Main by name; any other name stays empty. Title
 * wires Title3 to five buttons whose clicks call its methods. Round creates the player and its
 * components, the trail's edge collider, the enemy spawner with four enemy prefabs, the
 * leaderboard, and GameManager's panels, bars, cards, sounds and rewards. Helpers make named clips
 * and sprites, objects holding one component, and numbered text objects.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part, as Unity would do it from the scene files: builds each scene in code when it
/// loads, with the game's own classes and their fields wired as the scene wires them. Sprites and
/// clips are blank placeholders with names; Options' own scripts are not in this project.
/// </summary>
public static class Scenes
{
    /// <summary>Builds the scenes from now on, and loads the first one.</summary>
    public static void Start(string first = "Logo")
    {
        // Removing before adding keeps a single subscription if Start is called again, so no scene
        // is built twice.
        SceneManager.sceneLoaded -= Build;
        SceneManager.sceneLoaded += Build;
        SceneManager.LoadScene(first);
        // LoadScene only records the name, and the load happens at the end of a frame, so this
        // step is needed before the first scene exists.
        Engine.Step();
    }

    static void Build(Scene scene, LoadSceneMode mode)
    {
        // Each name builds at most one scene; a name that none of these match loads empty.
        if (scene.name == "Logo") new GameObject("Logo").AddComponent<Logo>();
        if (scene.name == "Title") Title();
        if (scene.name == "Main") Round();
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };
    static Sprite Art(string name) => new Sprite { name = name };
    /// <summary>
    /// Each call makes a fresh, named GameObject that holds one component of type T, and returns
    /// that component.
    /// </summary>
    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();
    /// <summary>
    /// Numbering starts at 1: Texts("Rank", 3) gives objects Rank1, Rank2 and Rank3, each with a
    /// TextMeshProUGUI. The "Card type " prefix, with its trailing space, gives "Card type 1".
    /// </summary>
    static GameObject[] Texts(string name, int count) => Enumerable.Range(1, count).Select(i => Add<TextMeshProUGUI>(name + i).gameObject).ToArray();

    static void Title()
    {
        // The object name "Title" is what Program and GameObject.Find look it up by.
        var title = Add<AudioSource>("Title").gameObject.AddComponent<Title3>();
        title.button = Clip("button");
        title.buttonSound = Add<AudioSource>("ButtonSound");
        title.buttonSound.clip = Clip("select");
        // clicks is indexed alongside the names below, so the i-th name gets the i-th method: New
        // Game calls GameBegin and End calls GameEnd. Reordering one list without the other
        // rewires the buttons.
        var clicks = new System.Action[] { title.GameBegin, title.StrongGameBegin, title.Continue, title.OptionSetting, title.GameEnd };
        title.buttons = new[] { "New Game", "Strong New Game", "Continue", "Options", "End" }.Select((name, i) =>
        {
            var button = Add<Button>(name);
            button.onClick.AddListener(clicks[i]);
            return button.gameObject;
        }).ToArray();
        // startButton and specialButton refer to the first two buttons, New Game and Strong New
        // Game.
        title.startButton = title.buttons[0].GetComponent<Button>();
        title.specialButton = title.buttons[1];
    }

    static GameObject Prefab(string name, string tag, float radius)
    {
        // Takes the object from Engine.Prefab, tags it, and gives it a circle collider of the
        // given radius.
        var prefab = Engine.Prefab(name);
        prefab.tag = tag;
        prefab.AddComponent<CircleCollider2D>().radius = radius;
        return prefab;
    }

    static GameObject Projectile(string name)
    {
        // A projectile's tag equals its name, so gears are tagged Gear and missiles Missile; the
        // tests find gears by that tag.
        var prefab = Prefab(name, name, 0.3f);
        prefab.AddComponent<GearMovement>();
        return prefab;
    }

    static void Round()
    {
        // Program and the tests find this object by its name, "GameManager".
        var gm = Add<AudioSource>("GameManager").gameObject.AddComponent<GameManager>();

        // The player is tagged Player and carries the components its scripts look up, with a
        // collider of radius 0.4. The shield is a separate object that is told to follow
        // player.transform.
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<LineRenderer>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        player.AddComponent<CircleCollider2D>().radius = 0.4f;
        var trail = player.AddComponent<TrailLine>();
        var controller = player.AddComponent<PlayerController>();
        var shield = Add<ShieldFollow>("Shield");
        shield.player = player.transform;
        controller.shield = shield.gameObject;
        controller.footSound = Clip("foot");
        controller.damageSound = Clip("damage");
        controller.getGemSound = Clip("gem");
        controller.gearPrefab = Projectile("Gear");
        var lineBox = player.AddComponent<LineBox>();
        lineBox.explosionEffect = Engine.Prefab("Explosion");
        lineBox.explosionSound = Clip("explosion");
        lineBox.closedSound = Clip("closed");
        lineBox.sparkEffect = Engine.Prefab("Spark");
        lineBox.breakSound = Clip("break");
        // Nineteen gem prefabs, Gem1 to Gem19, are all tagged Gem with radius 0.3. The count
        // matches the 19 gem slots and 19 sprites given to GameManager below.
        lineBox.gemObject = Enumerable.Range(1, 19).Select(i =>
        {
            var gem = Prefab("Gem" + i, "Gem", 0.3f);
            gem.AddComponent<Gem>();
            return gem;
        }).ToArray();

        // Edge is its own object: TrailCol reads the player's TrailLine and drives a trigger
        // EdgeCollider2D on Edge.
        var edge = Add<TrailCol>("Edge");
        edge.trailLine = trail;
        edge.edge = edge.gameObject.AddComponent<EdgeCollider2D>();
        edge.edge.isTrigger = true;

        var spawner = Add<EnemySpawner>("EnemyMaster");
        spawner.player = player.transform;
        var missile = Projectile("Missile");
        var hitEffect = Engine.Prefab("HitEffect");
        // Four prefabs, Enemy1 to Enemy4, are left untagged. All four share one Missile prefab,
        // one hit clip name and one HitEffect prefab.
        spawner.enemyPrefab = Enumerable.Range(1, 4).Select(i =>
        {
            var enemy = Prefab("Enemy" + i, "Untagged", 0.4f);
            enemy.AddComponent<AudioSource>();
            var move = enemy.AddComponent<EnemyMove>();
            move.missile = missile;
            move.hitSound = Clip("hit");
            move.hitEffect = hitEffect;
            return enemy;
        }).ToArray();

        var ranking = Add<AudioSource>("Ranking").gameObject.AddComponent<TresureLeaderboard2>();
        // Ten rows: Rank1 to Rank10 pair by index with Level1 to Level10.
        ranking.rankTexts = Texts("Rank", 10).Select(o => o.GetComponent<TextMeshProUGUI>()).ToArray();
        ranking.treasureTexts = Texts("Level", 10).Select(o => o.GetComponent<TextMeshProUGUI>()).ToArray();
        ranking.modeText = Add<TextMeshProUGUI>("Mode");
        ranking.buttonSound = Clip("button");
        ranking.leftImage = new GameObject("Left");
        ranking.rightImage = new GameObject("Right");

        gm.player = player;
        gm.enemyMaster = spawner.gameObject;
        gm.rankingObj = ranking.gameObject;
        // Panels, cards, music and stages are bare objects; only their active state matters to
        // what Program shows.
        gm.startPanel = new GameObject("Start panel");
        gm.rankingPanel = new GameObject("Ranking panel");
        gm.gemPanel = new GameObject("Gem panel");
        gm.gameOverPanel = new GameObject("Game over panel");
        gm.hpBar = Add<SimpleHealthBar>("HP");
        gm.expBar = Add<SimpleHealthBar>("EXP");
        gm.reward1 = new GameObject("Card 1");
        gm.reward2 = new GameObject("Card 2");
        gm.reward3 = new GameObject("Card 3");
        gm.reward1B = new GameObject("Card 1 B");
        gm.reward2B = new GameObject("Card 2 B");
        gm.reward3B = new GameObject("Card 3 B");
        gm.rewardImage = Enumerable.Range(1, 3).Select(i => Add<Image>("Card image " + i)).ToArray();
        gm.rewardTypeText = Texts("Card type ", 3);
        gm.rewardStatusText = Texts("Card value ", 3);
        gm.rankText = Texts("Card rank ", 3);
        gm.bgm1 = new GameObject("BGM 1");
        gm.bgm2 = new GameObject("BGM 2");
        gm.bgm3 = new GameObject("BGM 3");
        gm.bgmSpecial = new GameObject("BGM special");
        gm.stageNormal = new GameObject("Stage normal");
        gm.stageSpecial = new GameObject("Stage special");
        gm.playerCamera = new GameObject("Player camera");
        gm.rewardCamera = Add<AudioListener>("Reward camera").gameObject;
        gm.destroyEffect = Engine.Prefab("Destroy effect");
        gm.toTitleText = Add<Animator>("To title").gameObject;
        gm.quitText = Add<Animator>("Quit").gameObject;
        // gemImage and gemSprite each hold 19 entries, index-aligned with the gem prefabs.
        // defaultSprite is a separate "no gem" sprite that Program compares slots against.
        gm.gemImage = Enumerable.Range(1, 19).Select(i => Add<Image>("Gem slot " + i)).ToArray();
        gm.gemSprite = Enumerable.Range(1, 19).Select(i => Art("gem " + i)).ToArray();
        gm.defaultSprite = Art("no gem");
        gm.countdownText = Add<TextMeshProUGUI>("Countdown");
        // The countdown starts hidden.
        gm.countdownText.gameObject.SetActive(false);
        gm.beepSound = Add<AudioSource>("Beep");
        gm.beepSound.clip = Clip("beep");
        gm.levelUpSound = Clip("level up");
        gm.rewardSelectedSound = Clip("reward selected");
        gm.destroySound = Clip("destroy");
        gm.buttonSound = Clip("button");
        gm.getGemSound = Clip("gem");
        gm.beepEndSound = Clip("beep end");
        // timeUpSound is the clip named "time plus", which is the name the tests listen for after
        // a kill.
        gm.timeUpSound = Clip("time plus");
        // Five rewards across ranks 1 to 3.
        gm.allRewards = new List<GameManager.Reward>
        {
            Reward("Speed", 1, 1),
            Reward("Life Time", 1, 1.5f),
            Reward("Shield", 2, 5),
            Reward("Stop", 2, 1),
            Reward("Gear Shoot", 3, 1),
        };
    }

    /// <summary>
    /// The icon sprite and the type both take the reward's name; Reward("Stop", 2, 1) gives rank 2,
    /// value 1, type "Stop" and an icon named Stop.
    /// </summary>
    static GameManager.Reward Reward(string name, int rank, float value) =>
        new GameManager.Reward { name = name, rank = rank, value = value, icon = Art(name), type = name };
}
