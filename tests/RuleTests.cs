/*
 * The tests run the Title and Main scenes through the Play helpers and check the game rules by
 * waiting on either side of each timing limit. They share static state (GameManager.m_level,
 * Title3.modeSelect, PlayerPrefs and the captured console), so each test resets it first with
 * Play.Scene or Play.Round. The assembly attribute in Play.cs runs them one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void Title_hides_the_special_button_without_SP_and_Options_End_and_Continue_do_their_part()
    {
        // With no saved keys there is no SP key, and the test expects the Strong New Game button
        // to be absent.
        PlayerPrefs.DeleteAll();
        Play.Scene("Title");
        Assert.Null(GameObject.Find("Strong New Game"));
        Play.Click("Options");
        // The two waits bracket the delay: the scene is still Title at 0.9 s and is Options by 1.1
        // s.
        Engine.Run(0.9f);
        Assert.Equal("Title", Play.Now);
        Engine.Run(0.2f);
        Assert.Equal("Options", Play.Now);

        bool quit = false;
        System.Action onQuit = () => quit = true;
        // Quitting is observed through Application.quitting. The handler is removed before the
        // assert so it never outlives the test.
        Application.quitting += onQuit;
        Play.Scene("Title");
        Play.Click("End");
        // End quits after more than 2.9 s and no later than 3.1 s.
        Engine.Run(2.9f);
        Assert.False(quit);
        Engine.Run(0.2f);
        Application.quitting -= onQuit;
        Assert.True(quit);

        Play.Scene("Title");
        // Continue is expected to open Main in special mode: special BGM and stage on, normal ones
        // off, and level 10.
        Play.Click("Continue");
        Engine.Run(3.1f);
        var gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        Assert.True(Title3.modeSelect);
        Assert.True(gm.bgmSpecial.activeSelf && gm.stageSpecial.activeSelf && !gm.bgm1.activeSelf && !gm.stageNormal.activeSelf);
        Assert.Equal(10, GameManager.m_level);
    }

    [Fact]
    public void Experience_needs_27_at_level_1_then_45_and_no_second_level_up_starts_during_the_rewards()
    {
        var gm = Play.Round();
        Play.Freeze();
        // At level 1, 26 points open no reward card. The 27th opens it, and the next bar needs 45.
        gm.AddExp(26);
        Assert.False(gm.reward1.activeSelf);
        gm.AddExp(1);
        Assert.True(gm.reward1.activeSelf);
        Assert.Equal(45, gm.expBar.max);
        // While the cards are open, 100 more points leave the level at 2, so a second level-up
        // does not start.
        gm.AddExp(100);
        Assert.Equal(2, GameManager.m_level);
    }

    [Fact]
    public void Rewards_are_capped_trail_at_7_s_speed_at_6_and_time_at_30()
    {
        var gm = Play.Round();
        Play.Freeze();
        var player = gm.player.transform;
        // A value of 10 is far over the caps. After 8 s moving right, the oldest trail point stays
        // near x 4, which the test reads as the 7 s trail cap.
        Play.Take(gm, "Life Time", 10);
        Play.Hold("Horizontal", 1, 8);
        Assert.InRange(gm.player.GetComponent<TrailLine>().GetPoints()[0].x, 3.5f, 4.5f);
        // After Speed 10, one second moving left covers 5.7 to 6.1 units, so the speed is held
        // near 6.
        Play.Take(gm, "Speed", 10);
        float x = player.position.x;
        Play.Hold("Horizontal", -1, 1);
        Assert.InRange(x - player.position.x, 5.7f, 6.1f);
        // 28 seconds plus the time bonus stops at 30.
        gm.timeRemaining = 28;
        gm.TimePlus();
        Assert.Equal(30, gm.timeRemaining);
    }

    [Fact]
    public void Shield_follows_the_player_and_blocks_damage_for_its_seconds_and_Stop_stuns_enemies_on_the_trail()
    {
        var gm = Play.Round();
        Play.Freeze();
        var enemy = Play.Enemies[0];
        Play.Take(gm, "Shield", 2);
        var shield = gm.player.GetComponent<PlayerController>().shield;
        Play.Hold("Vertical", 1, 0.2f);
        Assert.True(shield.activeSelf);
        Assert.Equal(gm.player.transform.position, shield.transform.position);
        // Within the 2 s shield a hit leaves 100 HP. After Run(2) the same hit takes 10.
        Play.Hit(enemy);
        Assert.Equal(100, gm.hpBar.current);
        Engine.Run(2);
        Play.Hit(enemy);
        Assert.Equal(90, gm.hpBar.current);

        Play.Take(gm, "Stop", 1);
        Play.Hold("Horizontal", 1, 1);
        enemy.GetComponent<EnemyMove>().speed = 1.5f;
        // The enemy is put 2 units left and 0.2 below the player, on the trail drawn by the last
        // second's move. One step there must play "hit" once.
        enemy.transform.position = gm.player.transform.position - new Vector3(2, 0.2f, 0);
        Engine.Step();
        Assert.Equal(1, Play.Heard("hit"));
        var stunned = enemy.transform.position;
        // An unchanged position over 0.9 s shows the enemy is stunned even at speed 1.5.
        Engine.Run(0.9f);
        Assert.Equal(stunned, enemy.transform.position);
    }

    [Fact]
    public void A_missile_costs_10_HP_and_is_destroyed()
    {
        var gm = Play.Round();
        Play.Freeze();
        // The enemy's missile prefab is spawned directly on the player.
        var missile = Object.Instantiate(Play.Enemies[0].GetComponent<EnemyMove>().missile, gm.player.transform.position, Quaternion.identity);
        Engine.Step();
        Assert.Equal(90, gm.hpBar.current);
        Assert.DoesNotContain(missile, GameObject.FindGameObjectsWithTag("Missile"));
    }

    [Fact]
    public void Gems_drop_from_level_5_not_at_level_1_five_owned_drops_force_an_unowned_one_and_a_wrong_saved_length_resets()
    {
        // Gems 0 to 17 are saved as owned, and gem 18 as unowned.
        var gm = Play.Round(saved: () => PlayerPrefs.SetString("GemsOwned", new string('1', 18) + "0"));
        Play.Freeze();
        var box = gm.player.GetComponent<LineBox>();
        GameManager.m_level = 1;
        for (int i = 0; i < 100; i++) box.DropGem(new Vector3(3, 3, 0));
        Engine.Step();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Gem"));
        GameManager.m_level = 5;
        // Drops stop at five gems or 200 tries. The one unowned gem is then expected to read state
        // 1.
        for (int i = 0; i < 200 && GameObject.FindGameObjectsWithTag("Gem").Length < 5; i++) box.DropGem(new Vector3(3, 3, 0));
        Assert.Equal(1, box.GetGemState(18));
        // A saved string of length 1, not 19, makes LoadGems reset, so gem 0 reads 0.
        PlayerPrefs.SetString("GemsOwned", "1");
        box.LoadGems();
        Assert.Equal(0, box.GetGemState(0));
    }

    [Fact]
    public void Ranking_shows_the_top_10_by_kills_with_the_saved_runs_of_zero_kills()
    {
        // Gives 15 kill counts: 3, 0, 7, then 10 to 120.
        var kills = new[] { 3, 0, 7 }.Concat(Enumerable.Range(1, 12).Select(i => i * 10)).ToArray();
        Play.Round(saved: () =>
        {
            // Only the first 3 runs count at first.
            PlayerPrefs.SetInt("Leaderboard_Count", 3);
            for (int i = 0; i < kills.Length; i++)
            {
                PlayerPrefs.SetFloat("Leaderboard_Time_" + i, kills[i]);
                PlayerPrefs.SetInt("Leaderboard_Treasure_" + i, i);
            }
        });
        var ranking = GameObject.Find("Ranking").GetComponent<TresureLeaderboard2>();
        // Sorted by kills, 7, 3 and 0 carry treasures 2, 0 and 1. The fourth row is empty.
        Assert.Equal(new[] { "7 kill", "3 kill", "0 kill", "---" }, ranking.rankTexts.Take(4).Select(t => t.text));
        Assert.Equal(new[] { "Lv2", "Lv0", "Lv1", "---" }, ranking.treasureTexts.Take(4).Select(t => t.text));

        PlayerPrefs.SetInt("Leaderboard_Count", kills.Length);
        // Scene keeps the keys just set, whereas Round would delete them.
        Play.Scene("Main");
        ranking = GameObject.Find("Ranking").GetComponent<TresureLeaderboard2>();
        // With all 15 runs counted, the top 10 are 120 down to 30.
        Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => i * 10 + " kill"), ranking.rankTexts.Select(t => t.text));
    }

    [Fact]
    public void All_19_gems_save_SP_1_and_F2_on_the_game_over_panel_quits()
    {
        var gm = Play.Round(saved: () => PlayerPrefs.SetString("GemsOwned", new string('1', 19)));
        Play.Freeze();
        // After death, F1 is pressed twice 2.3 s apart, and SP is then expected to be 1.
        Play.Die();
        Play.Press(KeyCode.F1);
        Engine.Run(2.3f);
        Play.Press(KeyCode.F1);
        Engine.Run(2.3f);
        Assert.Equal(1, PlayerPrefs.GetInt("SP"));
        bool quit = false;
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Play.Press(KeyCode.F2);
        Engine.Run(1.6f);
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void Spawner_kinds_follow_the_level_and_Enemy3_spits_missiles()
    {
        var gm = Play.Round();
        // The sixth character of each enemy name gives its kind: level 4 spawns kinds 1 and 2,
        // level 6 adds 3, and level 10 spawns 3 and 4.
        foreach (var (level, kinds) in new[] { (4, "12"), (6, "123"), (10, "34") })
        {
            GameManager.m_level = level;
            // Clearing the enemies and waiting 0.2 s lets the spawner refill at the new level.
            foreach (var enemy in Play.Enemies) Object.Destroy(enemy);
            Engine.Run(0.2f);
            Assert.Equal(kinds, string.Concat(Play.Enemies.Select(e => e.name[5]).Distinct().OrderBy(c => c)));
        }
        foreach (var enemy in Play.Enemies) enemy.GetComponent<EnemyMove>().speed = 0;
        // Frames are stepped, up to 1000, until a missile exists. One more step must then move it.
        for (int i = 0; i < 1000 && GameObject.FindGameObjectWithTag("Missile") == null; i++) Engine.Step();
        var missile = GameObject.FindGameObjectWithTag("Missile").transform;
        var start = missile.position;
        Engine.Step();
        Assert.NotEqual(start, missile.position);
    }
}
