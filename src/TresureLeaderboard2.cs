/*
 * Loads saved run results from PlayerPrefs on start and shows the top ten, ranked either by kill
 * count or by level, in the rank and treasure text arrays. A run is recorded only when EndRun
 * follows a StartRun with the same team id. The new record is then appended, every record is
 * rewritten to PlayerPrefs, and the display is refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using System.Linq;

/// <summary>
/// Local leaderboard of each run's kill count and level.
/// </summary>
public class TresureLeaderboard2 : MonoBehaviour
{
    [Header("タイムを表示するTextMeshPro（上位10件）")]
    public TextMeshProUGUI[] rankTexts;

    [Header("宝箱数を表示するTextMeshPro（上位10件）")]
    public TextMeshProUGUI[] treasureTexts;

    [Header("現在のモード表示（例：TIME / SCORE）")]
    public TextMeshProUGUI modeText;

    public AudioClip buttonSound;
    AudioSource audioSource;

    public GameObject leftImage;
    public GameObject rightImage;
    // 各チームのクリアタイムと宝箱数を保持
    private List<Record> records = new List<Record>();
    /// <summary>
    /// Only whether a team id is present matters here; this class never reads the stored start
    /// time.
    /// </summary>
    private Dictionary<int, float> teamStartTimes = new Dictionary<int, float>();

    private SortMode currentMode = SortMode.Time;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        LoadResults();
        UpdateLeaderboardUI();
    }

    void Update()
    {
    }

    void SwitchMode(SortMode newMode)
    {
        if (currentMode != newMode)
        {
            audioSource.PlayOneShot(buttonSound);
            currentMode = newMode;
            UpdateLeaderboardUI();
        }
    }

    void LoadResults()
    {
        records.Clear();

        // Records are stored under indexed keys: Leaderboard_Time_i holds kills as a float,
        // Leaderboard_Treasure_i holds the level, and Leaderboard_Count gives how many there are.
        int count = PlayerPrefs.GetInt("Leaderboard_Count", 0);
        for (int i = 0; i < count; i++)
        {
            float kills = PlayerPrefs.GetFloat("Leaderboard_Time_" + i, 0f);
            int level = PlayerPrefs.GetInt("Leaderboard_Treasure_" + i, 0);
            // Missing entries are skipped; a run that ended with zero kills reloads like the others.
            if (PlayerPrefs.HasKey("Leaderboard_Time_" + i))
            {
                records.Add(new Record { kills = kills, level = level });
            }
        }
    }

    public void StartRun(int teamId)
    {
        // A repeated StartRun for the same id keeps the first start time.
        if (!teamStartTimes.ContainsKey(teamId))
        {
            teamStartTimes[teamId] = Time.time;
        }
    }

    public void EndRun(int teamId, int kills, int level)
    {
        if (teamStartTimes.ContainsKey(teamId))
        {
            teamStartTimes.Remove(teamId);

            records.Add(new Record { kills = kills, level = level });

            SaveResults();

            UpdateLeaderboardUI();
        }
    }

    void UpdateLeaderboardUI()
    {
        List<Record> sortedList = new List<Record>(records);

        
        

        if (currentMode == SortMode.Time)
        {
            // OrderByDescending is stable, so ties keep their load and append order. The Time mode
            // ranks by kills and the other mode by level.
            sortedList = sortedList.OrderByDescending(r => r.kills).Take(10).ToList();
            modeText.text = "Kill";
        }
        else
        {
            sortedList = sortedList.OrderByDescending(r => r.level).Take(10).ToList();
            modeText.text = "Level";
        }

        // The loop follows rankTexts, so treasureTexts needs at least as many entries. Rows beyond
        // the available records show ---.
        for (int i = 0; i < rankTexts.Length; i++)
        {
            if (i < sortedList.Count)
            {
                rankTexts[i].text = $"{sortedList[i].kills} kill";
                treasureTexts[i].text = $"Lv{sortedList[i].level}";
            }
            else
            {
                rankTexts[i].text = "---";
                treasureTexts[i].text = "---";
            }
        }
    }

    public void SaveResults()
    {
        // Every record is rewritten from index 0 on each save, and the list grows by one per
        // finished run.
        for (int i = 0; i < records.Count; i++)
        {
            PlayerPrefs.SetFloat("Leaderboard_Time_" + i, records[i].kills);
            PlayerPrefs.SetInt("Leaderboard_Treasure_" + i, records[i].level);
        }
        PlayerPrefs.SetInt("Leaderboard_Count", records.Count);
        PlayerPrefs.Save();
    }

    enum SortMode { Time, Score }

    class Record
    {
        public float kills;
        public int level;
    }
}
