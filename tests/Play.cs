using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the scenes as example/ builds them, with the player's keys, and hears the sounds.</summary>
static class Play
{
    static StringWriter heard = new StringWriter();
    static readonly Vector3 aside = new Vector3(-30, -20, 0);

    static Play()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "game-tests", "playerprefs.txt");
    }

    public static string Now => SceneManager.GetActiveScene().name;
    public static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("Enemy");

    public static void Scene(string name)
    {
        heard = new StringWriter();
        Console.SetOut(heard);
        UnityEngine.Random.InitState(7);
        Scenes.Start(name);
    }

    /// <summary>Loads Main from fresh saved keys (set by saved, if given) in the chosen mode.</summary>
    public static GameManager Round(bool special = false, Action saved = null)
    {
        PlayerPrefs.DeleteAll();
        saved?.Invoke();
        Title3.modeSelect = special;
        Scene("Main");
        return GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    public static int Heard(string sound) => heard.ToString().Split('\n').Count(line => line.TrimEnd() == "sound: " + sound);

    public static void Click(string name)
    {
        var button = GameObject.Find(name).GetComponent<Button>();
        button.Select();
        button.onClick.Invoke();
    }

    public static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Step();
    }

    public static void Hold(string axis, float value, float seconds)
    {
        Input.SetAxis(axis, value);
        Engine.Run(seconds);
        Input.SetAxis(axis, 0);
    }

    /// <summary>Lets the spawner fill up, then stops its enemies and puts them out of the way.</summary>
    public static void Freeze()
    {
        Engine.Run(0.2f);
        foreach (var enemy in Enemies)
        {
            enemy.GetComponent<EnemyMove>().speed = 0;
            enemy.transform.position = aside;
        }
    }

    /// <summary>One touch of the enemy on the player.</summary>
    public static void Hit(GameObject enemy)
    {
        enemy.transform.position = GameObject.FindGameObjectWithTag("Player").transform.position;
        Engine.Step();
        enemy.transform.position = aside;
        Engine.Step();
    }

    /// <summary>Ten touches 0.4 s apart take the 100 HP; the ranking shows 2 s later.</summary>
    public static void Die()
    {
        var enemy = Enemies[0];
        for (int i = 0; i < 10; i++)
        {
            Hit(enemy);
            Engine.Run(0.4f);
        }
        Engine.Run(2);
    }

    /// <summary>Levels up with the reward list holding only this reward, takes the first card and waits for it.</summary>
    public static void Take(GameManager gm, string reward, float value)
    {
        gm.allRewards = Enumerable.Range(1, 3).Select(rank => new GameManager.Reward { name = reward, rank = rank, value = value }).ToList();
        gm.AddExp(GameManager.m_needExp);
        Press(KeyCode.F3);
        Engine.Run(3.1f);
    }

    public static string Text(GameObject o) => o.GetComponent<TMPro.TextMeshProUGUI>().text;
}
