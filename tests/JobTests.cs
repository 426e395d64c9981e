/*
 * Runs the game through the scenes that Scenes builds, one behaviour per test. Each test loads a
 * scene or round through the Play helper, often calls Play.Freeze, and feeds input with Play.Hold,
 * Play.Press, Play.Click, Play.Hit or Play.Die. Time advances through Engine.Run and Engine.Step,
 * and the checks cover scene names, PlayerPrefs, GameManager and component state, and sounds
 * counted by Play.Heard. Most timing checks straddle a threshold: run to 0.1 s before it, assert
 * the old state, then run 0.2 s more and assert the new one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of shared/JOBS.md, through the scenes as example/ builds them.</summary>
public class JobTests
{
    [Fact]
    public void Logo_hides_the_cursor_and_moves_to_Title_after_4_s()
    {
        // Making the cursor visible first lets the assert prove that loading Logo hid it.
        Cursor.visible = true;
        Play.Scene("Logo");
        Assert.False(Cursor.visible);
        Engine.Run(3.9f);
        Assert.Equal("Logo", Play.Now);
        Engine.Run(0.2f);
        Assert.Equal("Title", Play.Now);
    }

    [Fact]
    public void Title_shows_the_special_button_for_SP_1_and_it_starts_Main_in_the_normal_mode_3_s_later()
    {
        // Saved and static state carry between tests, so this test clears the preferences and sets
        // modeSelect by hand before loading Title.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("SP", 1);
        Title3.modeSelect = true;
        Play.Scene("Title");
        Play.Click("Strong New Game");
        // One click plays buttonSound's "select" clip and the "button" clip once each.
        Assert.Equal(1, Play.Heard("select"));
        Assert.Equal(1, Play.Heard("button"));
        Engine.Run(2.9f);
        Assert.Equal("Title", Play.Now);
        Engine.Run(0.2f);
        Assert.Equal("Main", Play.Now);
        // Once Main loads, modeSelect has been cleared, which is the normal mode.
        Assert.False(Title3.modeSelect);
    }

    [Fact]
    public void Title_joystick_button_3_wipes_every_saved_key_with_a_1_s_lockout()
    {
        PlayerPrefs.DeleteAll();
        Play.Scene("Title");
        PlayerPrefs.SetInt("SP", 1);
        PlayerPrefs.SetString("GemsOwned", new string('1', 19));
        PlayerPrefs.SetInt("Leaderboard_Count", 1);
        // The first press removes all three keys at once.
        Play.Press(KeyCode.Joystick1Button3);
        Assert.False(PlayerPrefs.HasKey("SP") || PlayerPrefs.HasKey("GemsOwned") || PlayerPrefs.HasKey("Leaderboard_Count"));
        // SP is set again so the next presses show whether a wipe happened: 0.5 s after the first
        // press it survives, and 1.1 s after, it is gone.
        PlayerPrefs.SetInt("SP", 1);
        Engine.Run(0.5f);
        Play.Press(KeyCode.Joystick1Button3);
        Assert.True(PlayerPrefs.HasKey("SP"));
        Engine.Run(0.6f);
        Play.Press(KeyCode.Joystick1Button3);
        Assert.False(PlayerPrefs.HasKey("SP"));
    }

    [Fact]
    public void Round_starts_in_the_normal_mode_with_saved_gems_and_no_experience_and_the_start_panel_then_counts_down_from_30()
    {
        // A special round that gained experience runs first, so the next round must show its own
        // reset: normal mode, level 1 and no experience.
        Play.Round(special: true).AddExp(100);
        // The string holds one character per gem, with '1' for owned; only gem 0 is owned here, so
        // GetGemState(0) is 1.
        var gm = Play.Round(saved: () => PlayerPrefs.SetString("GemsOwned", "1" + new string('0', 18)));
        Assert.True(gm.bgm1.activeSelf && gm.stageNormal.activeSelf && !gm.bgmSpecial.activeSelf && !gm.stageSpecial.activeSelf);
        Assert.Equal(1, GameManager.m_level);
        Assert.Equal(0, gm.expBar.current);
        Assert.Equal(1, gm.player.GetComponent<LineBox>().GetGemState(0));
        // The start panel stays for 3 s; then the countdown appears at 00:30 and reads 00:29 a
        // second later.
        Engine.Run(2.9f);
        Assert.True(gm.startPanel.activeSelf);
        Assert.False(gm.countdownText.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(gm.startPanel.activeSelf);
        Assert.Equal("00:30", gm.countdownText.text);
        Engine.Run(1);
        Assert.Equal("00:29", gm.countdownText.text);
    }

    [Fact]
    public void Countdown_beeps_each_second_of_the_last_10_and_at_zero_costs_10_HP_and_restarts()
    {
        var gm = Play.Round();
        // With the spawner off, only the countdown can change HP.
        gm.enemyMaster.SetActive(false);
        // Starting 12.5 s from zero lets the beeps and the zero fall inside the test's 16.6 s. HP
        // is still 100 at 15.6 s and drops to 90 one second later, when the clock restarts at
        // 00:30.
        gm.timeRemaining = 12.5f;
        Engine.Run(8);
        Assert.Equal(3, Play.Heard("beep"));
        Engine.Run(7.6f);
        Assert.Equal(1, Play.Heard("beep end"));
        Assert.Equal(100, gm.hpBar.current);
        Engine.Run(1);
        Assert.Equal(90, gm.hpBar.current);
        Assert.Equal("00:30", gm.countdownText.text);
    }

    [Fact]
    public void Trial_returns_to_Title_30_s_after_Main_loads()
    {
        Play.Round();
        // Measured from Main loading, 29.9 s and then 0.2 s straddle the 30 s limit.
        Engine.Run(29.9f);
        Assert.Equal("Main", Play.Now);
        Engine.Run(0.2f);
        Assert.Equal("Title", Play.Now);
    }

    [Fact]
    public void Arrows_move_the_player_on_one_axis_inside_the_arena_with_the_walk_flag()
    {
        var gm = Play.Round();
        Play.Freeze();
        var player = gm.player.transform;
        // Vertical is held at 0.5 while Horizontal is held at 1, yet y stays 0, so the player
        // moves on one axis only. x ends and stays between 34.9 and 35.1 after release, the bound
        // the test name calls the arena.
        Input.SetAxis("Vertical", 0.5f);
        Play.Hold("Horizontal", 1, 10);
        Input.SetAxis("Vertical", 0);
        Assert.True(gm.player.GetComponent<Animator>().GetBool("Walk"));
        Assert.Equal(0, player.position.y);
        Assert.InRange(player.position.x, 34.9f, 35.1f);
        Engine.Run(0.5f);
        Assert.False(gm.player.GetComponent<Animator>().GetBool("Walk"));
        Assert.InRange(player.position.x, 34.9f, 35.1f);
    }

    [Fact]
    public void Trail_points_expire_after_its_lifetime_and_the_Edge_collider_mirrors_them()
    {
        var gm = Play.Round();
        Play.Freeze();
        var trail = gm.player.GetComponent<TrailLine>();
        var edge = GameObject.Find("Edge").GetComponent<EdgeCollider2D>();
        // One second of moving lays more than ten points, and Edge holds the same points as 2D.
        // They survive 2.2 s more but are gone 3.6 s after, and the collider is then off.
        Play.Hold("Horizontal", 1, 1);
        Engine.Step();
        Assert.True(trail.GetPoints().Count > 10);
        Assert.True(edge.enabled);
        Assert.Equal(trail.GetPoints().Select(p => (Vector2)p), edge.points);
        Engine.Run(2.2f);
        Assert.True(trail.GetPoints().Count > 10);
        Engine.Run(1.4f);
        Assert.True(trail.GetPoints().Count < 2);
        Assert.False(edge.enabled);
    }

    [Fact]
    public void Closing_a_loop_kills_the_enemies_inside_for_time_and_experience()
    {
        var gm = Play.Round();
        Play.Freeze();
        var inside = Play.Enemies[0];
        var outside = Play.Enemies[1];
        // Relative to where the player starts, the moves below trace a square: right 1 s, up 1 s,
        // left 0.8 s, then down 1.25 s to cross the trail. (2, 2) lies inside it and (6, 2)
        // outside.
        inside.transform.position = new Vector3(2, 2, 0);
        outside.transform.position = new Vector3(6, 2, 0);
        Play.Hold("Horizontal", 1, 1);
        Play.Hold("Vertical", 1, 1);
        Play.Hold("Horizontal", -1, 0.8f);
        // Before the last leg the loop is still open, so the enemy inside is alive.
        Assert.Contains(inside, Play.Enemies);
        Play.Hold("Vertical", -1, 1.25f);
        Assert.DoesNotContain(inside, Play.Enemies);
        Assert.Contains(outside, Play.Enemies);
        Assert.Equal(1, Play.Heard("closed"));
        Assert.Equal(1, Play.Heard("explosion"));
        Assert.Equal(1, Play.Heard("time plus"));
        // m_exp is static, so it is read straight off the class after the single kill.
        Assert.Equal(7, GameManager.m_exp);
    }

    [Fact]
    public void An_Enemy4_touching_the_trail_breaks_it_and_an_Enemy3_does_not()
    {
        // The special round is used here because its enemies include Enemy3 and Enemy4 clones.
        var gm = Play.Round(special: true);
        Play.Freeze();
        var trail = gm.player.GetComponent<TrailLine>();
        Play.Hold("Horizontal", 1, 2);
        // Each enemy in turn is placed at (4, 0.3), 0.3 above a trail laid along y = 0 and within
        // its 0.4 collider radius.
        Play.Enemies.First(e => e.name == "Enemy3(Clone)").transform.position = new Vector3(4, 0.3f, 0);
        Engine.Step();
        Assert.Equal(0, Play.Heard("break"));
        Play.Enemies.First(e => e.name == "Enemy4(Clone)").transform.position = new Vector3(4, 0.3f, 0);
        Engine.Step();
        Assert.Equal(1, Play.Heard("break"));
        Assert.True(trail.GetPoints().Count < 2);
        Assert.NotNull(GameObject.Find("Spark(Clone)"));
    }

    [Fact]
    public void Level_up_pauses_play_for_one_card_of_each_rank_and_F3_takes_the_first_3_s_later()
    {
        var gm = Play.Round();
        Play.Freeze();
        var controller = gm.player.GetComponent<PlayerController>();
        // Removing Life Time and Stop leaves one reward per rank, so the three cards can only be
        // Speed, Shield and Gear Shoot.
        gm.allRewards.RemoveAll(r => r.name == "Life Time" || r.name == "Stop");
        // 27 experience is enough for one level: m_level goes from 1 to 2 once a card is taken.
        gm.AddExp(27);
        Assert.True(gm.reward1.activeSelf && gm.reward2.activeSelf && gm.reward3.activeSelf);
        Assert.Equal(new[] { "RANK 1", "RANK 2", "RANK 3" }, gm.rankText.Select(Play.Text));
        Assert.Equal(new[] { "Speed", "Shield", "Gear Shoot" }, gm.rewardTypeText.Select(Play.Text));
        Assert.False(gm.enemyMaster.activeSelf || controller.enabled);
        // F3 takes the first card: the other two cards hide at once, and play resumes about 3 s
        // later.
        Play.Press(KeyCode.F3);
        Assert.True(gm.reward1.activeSelf);
        Assert.False(gm.reward2.activeSelf || gm.reward3.activeSelf);
        Engine.Run(2.9f);
        Assert.False(controller.enabled);
        Engine.Run(0.2f);
        Assert.False(gm.reward1.activeSelf);
        Assert.True(gm.enemyMaster.activeSelf && controller.enabled);
        Assert.False(controller.shield.activeSelf || controller.shootGear);
        Assert.Equal(101, gm.hpBar.max);
        Assert.Equal(2, GameManager.m_level);
    }

    [Fact]
    public void Gear_Shoot_fires_a_gear_every_3_s_the_way_the_player_faces_and_a_gear_stuns_an_enemy()
    {
        var gm = Play.Round();
        Play.Freeze();
        // Gear Shoot is applied at once, so one gear exists right away, past x 0.8 on y 0.
        Play.Take(gm, "Gear Shoot", 1);
        var gear = GameObject.FindGameObjectWithTag("Gear");
        Assert.True(gear.transform.position.x > 0.8f && gear.transform.position.y == 0);
        Engine.Run(2.9f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Gear"));
        Engine.Run(0.2f);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Gear").Length);
        var enemy = Play.Enemies[0];
        // A nonzero speed makes any movement visible, so the unchanged position after 0.9 s shows
        // the stun.
        enemy.GetComponent<EnemyMove>().speed = 1.5f;
        enemy.transform.position = gear.transform.position;
        Engine.Step();
        Assert.Equal(1, Play.Heard("hit"));
        Assert.DoesNotContain(gear, GameObject.FindGameObjectsWithTag("Gear"));
        var stunned = enemy.transform.position;
        Engine.Run(0.9f);
        Assert.Equal(stunned, enemy.transform.position);
    }

    [Fact]
    public void Touching_an_enemy_costs_10_HP_with_a_lockout_and_at_0_HP_the_ranking_shows_2_s_later()
    {
        var gm = Play.Round();
        Play.Freeze();
        var enemy = Play.Enemies[0];
        // Two touches in the same instant cost only 10 HP. Touches 0.4 s apart each cost 10 more,
        // so nine more take 90 HP to 0.
        Play.Hit(enemy);
        Play.Hit(enemy);
        Engine.Step();
        Assert.Equal(90, gm.hpBar.current);
        for (int i = 0; i < 9; i++)
        {
            Engine.Run(0.4f);
            Play.Hit(enemy);
        }
        Assert.Equal(0, gm.hpBar.current);
        Assert.NotNull(GameObject.Find("Destroy effect(Clone)"));
        Assert.False(gm.player.GetComponent<PlayerController>().enabled || gm.enemyMaster.activeSelf);
        // The ranking appears 2 s after HP reaches 0.
        Engine.Run(1.9f);
        Assert.False(gm.rankingPanel.activeSelf);
        Engine.Run(0.2f);
        Assert.True(gm.rankingPanel.activeSelf);
    }

    [Fact]
    public void Ranking_saves_the_run_and_shows_it_with_the_runs_saved_before()
    {
        // Seeds one earlier run, with time 5 and treasure 3. The saved run ranks first, the new
        // run second, empty rows show "---", and the count becomes 2.
        var gm = Play.Round(saved: () =>
        {
            PlayerPrefs.SetInt("Leaderboard_Count", 1);
            PlayerPrefs.SetFloat("Leaderboard_Time_0", 5);
            PlayerPrefs.SetInt("Leaderboard_Treasure_0", 3);
        });
        Play.Freeze();
        Play.Die();
        var ranking = gm.rankingObj.GetComponent<TresureLeaderboard2>();
        Assert.Equal(new[] { "5 kill", "0 kill", "---" }, ranking.rankTexts.Take(3).Select(t => t.text));
        Assert.Equal(new[] { "Lv3", "Lv1", "---" }, ranking.treasureTexts.Take(3).Select(t => t.text));
        Assert.Equal(2, PlayerPrefs.GetInt("Leaderboard_Count"));
    }

    [Fact]
    public void A_dropped_gem_is_owned_collected_by_walking_over_it_and_saved()
    {
        var gm = Play.Round();
        Play.Freeze();
        var box = gm.player.GetComponent<LineBox>();
        // m_level is static and is set before dropping. A call may drop nothing, so up to 100
        // tries run until a Gem-tagged object exists.
        GameManager.m_level = 5;
        for (int i = 0; i < 100 && GameObject.FindGameObjectWithTag("Gem") == null; i++) box.DropGem(new Vector3(1, 0, 0));
        var gem = GameObject.FindGameObjectWithTag("Gem");
        int number = gem.GetComponent<Gem>().GemReturn();
        // Dropping alone marks the gem as owned; walking right for 0.3 s reaches the gem dropped
        // at x 1 and collects it.
        Assert.Equal(1, box.GetGemState(number));
        Play.Hold("Horizontal", 1, 0.3f);
        Assert.Equal(1, Play.Heard("gem"));
        Assert.Null(GameObject.FindGameObjectWithTag("Gem"));
        box.SaveGems();
        // The saved string keeps '1' at the index of the collected gem.
        Assert.Equal('1', PlayerPrefs.GetString("GemsOwned")[number]);
    }

    [Fact]
    public void End_screens_go_ranking_then_gems_then_game_over_then_Title_with_F1()
    {
        // Two gems are saved as owned, so the gem panel shows two slots with a sprite other than
        // the default.
        var gm = Play.Round(saved: () => PlayerPrefs.SetString("GemsOwned", "11" + new string('0', 17)));
        Play.Freeze();
        Play.Die();
        // Each F1 leads to the next screen after a delay: ranking to gems, gems to game over
        // (which saves SP as 0), and game over to Title.
        Play.Press(KeyCode.F1);
        Engine.Run(2.3f);
        Assert.True(gm.gemPanel.activeSelf);
        Assert.False(gm.rankingPanel.activeSelf);
        Assert.Equal(2, gm.gemImage.Count(image => image.sprite != gm.defaultSprite));
        Play.Press(KeyCode.F1);
        Engine.Run(2.3f);
        Assert.Equal(0, PlayerPrefs.GetInt("SP", -1));
        Assert.True(gm.gameOverPanel.activeSelf);
        Assert.False(gm.gemPanel.activeSelf);
        Play.Press(KeyCode.F1);
        Engine.Run(1.6f);
        Assert.Equal("Title", Play.Now);
    }

    [Fact]
    public void Spawner_keeps_8_enemies_on_the_ring_and_each_chases_from_under_4_until_past_6_inside_the_arena()
    {
        var gm = Play.Round();
        // After 0.2 s the spawner holds 8 children, all Enemy1, each 5.6 to 14.4 from the player.
        Engine.Run(0.2f);
        Assert.Equal(8, gm.enemyMaster.transform.childCount);
        Assert.All(Play.Enemies, e => Assert.InRange(Vector2.Distance(e.transform.position, gm.player.transform.position), 5.6f, 14.4f));
        Assert.All(Play.Enemies, e => Assert.Equal("Enemy1(Clone)", e.name));
        var enemy = Play.Enemies[0].transform;
        // At x 3.9, under 4, the enemy starts chasing. Moved to 5.9, it still chases and steps
        // toward the player to 5.87. At 6.5, past 6, it stops chasing and leaves the line y = 0.
        enemy.position = new Vector3(3.9f, 0, 0);
        Engine.Step();
        enemy.position = new Vector3(5.9f, 0, 0);
        Engine.Step();
        // Comparing the two-decimal strings tolerates small float error.
        Assert.Equal(new Vector3(5.87f, 0, 0).ToString(), enemy.position.ToString());
        enemy.position = new Vector3(6.5f, 0, 0);
        Engine.Step();
        Engine.Step();
        Assert.NotEqual(0, enemy.position.y);
        // At x 40, outside the arena, the enemy is removed, and one more step brings the count
        // back to 8.
        enemy.position = new Vector3(40, 0, 0);
        Engine.Step();
        Assert.DoesNotContain(enemy.gameObject, Play.Enemies);
        Engine.Step();
        Assert.Equal(8, gm.enemyMaster.transform.childCount);
    }
}
