/*
 * Runs one play session: it picks the normal or special stage from Title3.modeSelect, counts down
 * a 30-second quest timer, tracks HP and experience, and moves between the play, level-up reward,
 * ranking, gem and game-over screens. Update polls function keys and routes them by whichever
 * state flag is set. The gem screen is checked first, then ranking, then reward, and only
 * otherwise does it run the timer and bars. Screen changes are scheduled with Invoke. buttonOnce
 * blocks further presses until ButtonDelay clears it 0.2 seconds after the scheduled step. Other
 * components report in through AddExp, EnemyKill, TimePlus, HPMinus and GetGem, and read the
 * chosen reward back through ValueNumber, RewardTypeNumber, GearOn and StopOn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// One entry of allRewards, filled in the Inspector. rank decides which of the three reward
    /// slots it can appear in. RewardEnd matches name exactly, so only Gear Shoot, Life Time,
    /// Speed, Shield and Stop change anything.
    /// </summary>
    [System.Serializable]
    public class Reward
    {
        public string name;
        public int rank;
        public Sprite icon;
        public float value;
        public string type;
    }
    public GameObject startPanel;
    public SimpleHealthBar hpBar;
    public GameObject player;
    public SimpleHealthBar expBar;
    public AudioClip levelUpSound;
    /// <summary>
    /// Each reward slot has two objects, reward1 and reward1B and so on. They are shown together
    /// and hidden together, and picking a slot hides the other two pairs.
    /// </summary>
    public GameObject reward1;
    public GameObject reward2;
    public GameObject reward3;
    public GameObject reward1B;
    public GameObject reward2B;
    public GameObject reward3B;
    /// <summary>
    /// rewardImage, rewardTypeText, rewardStatusText and rankText are indexed 0 to 2 to match
    /// choice1 to choice3, so each needs at least three elements.
    /// </summary>
    public Image[] rewardImage;
    public GameObject[] rewardTypeText;
    public GameObject[] rewardStatusText; // Text to display numeric values
    public GameObject[] rankText;
    public GameObject enemyMaster;
    public GameObject bgm1;
    public GameObject bgm2;
    public GameObject bgm3;
    public AudioClip rewardSelectedSound;
    public GameObject playerCamera;
    public GameObject rewardCamera;
    public GameObject destroyEffect;
    public AudioClip destroySound;
    public GameObject gameOverPanel;
    public GameObject rankingPanel;
    public GameObject rankingObj;
    public AudioClip buttonSound;
    public GameObject toTitleText;
    public GameObject quitText;
    /// <summary>
    /// gemImage and gemSprite are indexed by gem slot. The gem screen writes gemImage[i] and reads
    /// gemSprite[i] for every one of the 19 slots whose state is 1.
    /// </summary>
    public Image[] gemImage;
    public Sprite[] gemSprite;
    public Sprite defaultSprite;
    /// <summary>
    /// Holds one state per gem slot, 19 slots.
    /// </summary>
    int[] getGemOK = new int[19];
    public GameObject gemPanel;
    public AudioClip getGemSound;
    public GameObject stageNormal;
    public GameObject stageSpecial;
    public GameObject bgmSpecial;
    TresureLeaderboard2 rankL;
    /// <summary>
    /// StartLevelUp raises this by 1 per level without healing. HPMinus takes 10 per expired timer,
    /// so from a full 100 the tenth expiry ends the run.
    /// </summary>
    float HPMAX = 100; // Max player HP
    public int m_basicExp = 0; // How much exp already had
    /// <summary>
    /// Static fields keep their values across scene loads. Start resets m_level and m_exp but not
    /// m_nextExpBase.
    /// </summary>
    public static int m_nextExpBase = 0; 
    public int m_nextExpInterval = 10; // Exp interval between before level and after level
    /// <summary>
    /// Set in Start, raised in StartLevelUp, and passed to the leaderboard in GameOver. Because it
    /// is static, a scene reload keeps the value until Start overwrites it.
    /// </summary>
    public static int m_level;
    public static float m_exp = 0;
    public static int m_prevNeedExp = 0;
    /// <summary>
    /// XP required for the current level, from GetNeedExp. AddExp compares m_exp against it.
    /// </summary>
    public static int m_needExp = 0;
    public int m_levelMax = 10;
    /// <summary>
    /// Seconds left in the current quest. HPMinus resets it to 30, and TimePlus adds to it but caps
    /// it at 30.
    /// </summary>
    public float timeRemaining = 30.0f;
    public TextMeshProUGUI countdownText;
    public AudioSource beepSound;
    public AudioClip beepEndSound;
    public AudioClip timeUpSound;
    bool beepEndOnce = false;

    /// <summary>
    /// Threshold for the next beep. Each time timeRemaining falls to or below it, it drops by one,
    /// so a beep is due once per second. Only the last 10 seconds actually play the sound.
    /// </summary>
    float nextBeepTime = 29.0f;
    bool gameStart = false;

    AudioSource audioSource;

    /// <summary>
    /// Set when the timer first reaches zero, so the end sound and the HPMinus call are scheduled
    /// once per expiry.
    /// </summary>
    bool questEnd = false;
    float health = 0;
    Animator anim;
    SpriteRenderer playerSprite;

    PlayerController playerC;
    bool inReward = false;
    /// <summary>
    /// Set when a key press is accepted. It stays set until ButtonDelay runs, so one press cannot
    /// queue the same transition twice.
    /// </summary>
    bool buttonOnce;
    float valueNumber;
    int rankNumber;
    int rewardTypeNumber;
    bool gearOn = false;
    Reward choice1, choice2, choice3;
    /// <summary>
    /// 1, 2 or 3 for the slot picked with F3, F4 or F2. RewardEnd reads it.
    /// </summary>
    int rewardSelectedNumber;
    TrailLine trailL;
    bool stopOn;
    bool inRanking;
    bool gameOverOK;
    int killCount;
    bool gemOK;
    LineBox gemA;
    /// <summary>
    /// Seconds of play accumulated in Update. At 30 it is zeroed and the Title scene loads,
    /// whatever screen is showing.
    /// </summary>
    float taikenbanCounter;

    private void Start()
    {
        if (Title3.modeSelect)
        {
            bgm1.SetActive(false);
            bgm2.SetActive(false);
            bgm3.SetActive(false);
            bgmSpecial.SetActive(true);
            stageNormal.SetActive(false);
            stageSpecial.SetActive(true);
            // The special mode starts at level 10 and the normal mode at level 1.
            m_level = 10;
        } else
        {
            bgm1.SetActive(true);
            bgm2.SetActive(false);
            bgm3.SetActive(false);
            stageNormal.SetActive(true);
            stageSpecial.SetActive(false);
            bgmSpecial.SetActive(false);
            m_level = 1;
        }
        // Gems are loaded before the loop below reads each slot's state.
        gemA = player.GetComponent<LineBox>();
        gemA.LoadGems();
        gemPanel.SetActive(false);
        rankL = rankingObj.GetComponent<TresureLeaderboard2>();
        reward1.SetActive(false);
        reward2.SetActive(false);
        reward3.SetActive(false);
        reward1B.SetActive(false);
        reward2B.SetActive(false);
        reward3B.SetActive(false);
        rewardCamera.SetActive(false);
        rankingPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        trailL = player.GetComponent<TrailLine>();
        playerC = player.GetComponent<PlayerController>();
        health = HPMAX;
        audioSource = GetComponent<AudioSource>();
        m_exp = 0;
        // Example: level 1 needs 27 exp, and the special mode's level 10 needs 347.
        m_needExp = GetNeedExp(m_level);
        expBar.UpdateBar(m_exp, m_needExp - m_nextExpBase);
        anim = player.GetComponent<Animator>();
        startPanel.SetActive(true);
        // The leaderboard run is opened here and closed by EndRun in GameOver.
        rankL.StartRun(0);
        for (int i = 0; i < getGemOK.Length; i++)
        {
            getGemOK[i] = gemA.GetGemState(i);
            Debug.Log(getGemOK[i]);
        }
        // Until GameBegin runs 3 seconds later, gameStart stays false, so the timer does not run
        // and the start panel stays visible.
        Invoke("GameBegin", 3);
    }
    private void Update()
    {
        // This check runs before any state branch, so the title return happens on every screen,
        // mid-reward included.
        if(taikenbanCounter < 30)
        {
            taikenbanCounter += Time.deltaTime;
        }
        if (taikenbanCounter >= 30)
        {
            taikenbanCounter = 0;
            SceneManager.LoadScene("Title");
        }
        // Game-over keys sit outside the else-if chain below: F1 returns to the title and F2
        // quits, each after a 1.5-second animation.
        if (gameOverOK)
        {
            if (Input.GetKeyDown(KeyCode.F1) && !buttonOnce)
            {
                buttonOnce = true;
                audioSource.PlayOneShot(buttonSound);
                toTitleText.GetComponent<Animator>().SetBool("Select", true);
                Invoke("ToTitle", 1.5f);
                Invoke("ButtonDelay", 1.7f);
            }
            if (Input.GetKeyDown(KeyCode.F2) && !buttonOnce)
            {
                buttonOnce = true;
                audioSource.PlayOneShot(buttonSound);
                quitText.GetComponent<Animator>().SetBool("Select", true);
                Invoke("GameEnd", 1.5f);
                Invoke("ButtonDelay", 1.7f);
            }
        }
        // The gem screen redraws every frame. All images reset to defaultSprite, then each slot
        // whose state is 1 gets its own sprite.
        if (gemOK)
        {
            for (int i = 0; i < gemImage.Length; i++)
            {
                gemImage[i].sprite = defaultSprite;
            }
            for (int i = 0; i < getGemOK.Length; i++)
            {
                getGemOK[i] = gemA.GetGemState(i);
                if (getGemOK[i] == 1)
                {
                    gemImage[i].sprite = gemSprite[i];
                }
            }
            if (Input.GetKeyDown(KeyCode.F1) && !buttonOnce)
            {
                buttonOnce = true;
                // SP is stored as 1 only when all 19 slots read 1; any other state stores 0.
                if (AllGemsCollected())
                {
                    PlayerPrefs.SetInt("SP", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("SP", 0);
                }
                audioSource.PlayOneShot(buttonSound);
                Invoke("ToGameOverScreen", 2);
                Invoke("ButtonDelay", 2.2f);
            }
        }
        else if (inRanking)
        {
            // F1 on the ranking screen moves to the gem screen after 2 seconds.
            if (Input.GetKeyDown(KeyCode.F1) && !buttonOnce)
            {
                buttonOnce = true;
                audioSource.PlayOneShot(buttonSound);
                Invoke("ToGemScreen", 2);
                Invoke("ButtonDelay", 2.2f);
            }
        }
        else if (inReward)
        {
            // Each key keeps its own slot's pair visible and hides the other two. RewardEnd
            // applies the pick 3 seconds later.
            if (Input.GetKeyDown(KeyCode.F3) && !buttonOnce)
            {
                buttonOnce = true;
                rewardSelectedNumber = 1;
                audioSource.PlayOneShot(rewardSelectedSound);
                reward2.SetActive(false);
                reward3.SetActive(false);
                reward2B.SetActive(false);
                reward3B.SetActive(false);
                Invoke("RewardEnd", 3);
                Invoke("ButtonDelay", 3.2f);
            }
            if (Input.GetKeyDown(KeyCode.F4) && !buttonOnce)
            {
                buttonOnce = true;
                rewardSelectedNumber = 2;
                audioSource.PlayOneShot(rewardSelectedSound);
                reward1.SetActive(false);
                reward3.SetActive(false);
                reward1B.SetActive(false);
                reward3B.SetActive(false);
                Invoke("RewardEnd", 3);
                Invoke("ButtonDelay", 3.2f);
            }
            if (Input.GetKeyDown(KeyCode.F2) && !buttonOnce)
            {
                buttonOnce = true;
                rewardSelectedNumber = 3;
                audioSource.PlayOneShot(rewardSelectedSound);
                reward1.SetActive(false);
                reward2.SetActive(false);
                reward1B.SetActive(false);
                reward2B.SetActive(false);
                Invoke("RewardEnd", 3);
                Invoke("ButtonDelay", 3.2f);
            }
        } else
        {
            // Normal play: both bars refresh every frame, then the quest timer runs once GameBegin
            // has set gameStart.
            expBar.UpdateBar(m_exp, m_needExp - m_nextExpBase);
            hpBar.UpdateBar(health, HPMAX);
            if (gameStart && !inReward)
            {
                countdownText.gameObject.SetActive(true);
                // Is the quest time still there?
                if (timeRemaining > 0)
                {
                    timeRemaining -= Time.deltaTime;
                    // Example: starting at 30 with nextBeepTime 29, dropping to 28.98 passes the
                    // threshold silently and moves it to 28. From 10 seconds down, each crossing
                    // plays the beep.
                    if(timeRemaining <= nextBeepTime)
                    {
                        if(timeRemaining <= 10.0f) {
                            beepSound.Play();
                        }
                        nextBeepTime--; // 次の拍のタイミングを1秒後に設定
                    }
                    DisplayTime(timeRemaining);
                }
                else
                {
                    // timeRemaining stays at 0 until HPMinus runs one second later. HPMinus
                    // restores 30 and clears questEnd and beepEndOnce, so the next expiry triggers
                    // again.
                    if (!questEnd)
                    {
                        questEnd = true;
                        timeRemaining = 0.0f;
                        if (!beepEndOnce)
                        {
                            beepEndOnce = true;
                            audioSource.PlayOneShot(beepEndSound);
                            Invoke("HPMinus", 1);
                        } 
                    }
                    Debug.Log("Time's up!");
                }
            }
        }
    }
    /// <summary>
    /// Reads the cached getGemOK. The gem-screen branch refreshes it in the same frame before
    /// calling this.
    /// </summary>
    bool AllGemsCollected()
    {
        for (int i = 0; i < getGemOK.Length; i++)
        {
            if (getGemOK[i] != 1)
            {
                return false; // もし1つでも1でない場合、false を返す
            }
        }
        return true; // すべての要素が1であれば true を返す
    }
    /// <summary>
    /// Scheduled 0.2 seconds after each step a key press queues, reopening key input once that step
    /// has run.
    /// </summary>
    void ButtonDelay()
    {
        buttonOnce = false;
    }
    /// <summary>
    /// ValueNumber, RewardTypeNumber, GearOn and StopOn expose what RewardEnd stored for the latest
    /// pick. This class never sets gearOn or stopOn back to false.
    /// </summary>
    public float ValueNumber() 
    {
        return valueNumber;
    }
    public int RewardTypeNumber()
    {
        return rewardTypeNumber;
    }
    public bool GearOn()
    {
        return gearOn;
    }
    public bool StopOn()
    {
        return stopOn;
    }
    /// <summary>
    /// killCount is passed to the leaderboard in GameOver.
    /// </summary>
    public void EnemyKill()
    {
        killCount++;
    }
    /// <summary>
    /// Applies the picked slot's Reward by exact name. Life Time, Speed and Shield take effect at
    /// once on TrailLine or PlayerController. Gear Shoot and Stop only set flags for others to
    /// read. A name with no match leaves rewardTypeNumber and valueNumber as they were. Afterwards
    /// play resumes: reward UI hidden, cameras swapped back, controller, animator and enemies
    /// re-enabled, and the mode's music restored.
    /// </summary>
    void RewardEnd()
    {
        if(rewardSelectedNumber == 1)
        {
            if (choice1.name == "Gear Shoot")
            {
                rewardTypeNumber = 1;
                gearOn = true;
                valueNumber = choice1.value;
            }
            if (choice1.name == "Life Time")
            {
                rewardTypeNumber = 2;
                valueNumber = choice1.value;
                trailL.LifeTimePlus(valueNumber);
            }
            if (choice1.name == "Speed")
            {
                rewardTypeNumber = 3;
                valueNumber = choice1.value;
                playerC.SpeedUp(valueNumber);
            }
            if (choice1.name == "Shield")
            {
                rewardTypeNumber = 4;
                valueNumber = choice1.value;
                playerC.ShieldOn(valueNumber);
            }
            if (choice1.name == "Stop")
            {
                rewardTypeNumber = 5;
                stopOn = true;
                valueNumber = choice1.value;
            }
        }
        if (rewardSelectedNumber == 2)
        {
            if (choice2.name == "Gear Shoot")
            {
                rewardTypeNumber = 1;
                gearOn = true;
                valueNumber = choice2.value;
            }
            if (choice2.name == "Life Time")
            {
                rewardTypeNumber = 2;
                valueNumber = choice2.value;
                trailL.LifeTimePlus(valueNumber);
            }
            if (choice2.name == "Speed")
            {
                rewardTypeNumber = 3;
                valueNumber = choice2.value;
                playerC.SpeedUp(valueNumber);
            }
            if (choice2.name == "Shield")
            {
                rewardTypeNumber = 4;
                valueNumber = choice2.value;
                playerC.ShieldOn(valueNumber);
            }
            if (choice2.name == "Stop")
            {
                rewardTypeNumber = 5;
                stopOn = true;
                valueNumber = choice2.value;
            }
        }
        if (rewardSelectedNumber == 3)
        {
            if (choice3.name == "Gear Shoot")
            {
                rewardTypeNumber = 1;
                gearOn = true;
                valueNumber = choice3.value;
            }
            if (choice3.name == "Life Time")
            {
                rewardTypeNumber = 2;
                valueNumber = choice3.value;
                trailL.LifeTimePlus(valueNumber);
            }
            if (choice3.name == "Speed")
            {
                rewardTypeNumber = 3;
                valueNumber = choice3.value;
                playerC.SpeedUp(valueNumber);
            }
            if (choice3.name == "Shield")
            {
                rewardTypeNumber = 4;
                valueNumber = choice3.value;
                playerC.ShieldOn(valueNumber);
            }
            if (choice3.name == "Stop")
            {
                rewardTypeNumber = 5;
                stopOn = true;
                valueNumber = choice3.value;
            }
        }
        // Clearing inReward lets Update's play branch and AddExp's level-up check run again.
        inReward = false;
        reward1.SetActive(false);
        reward2.SetActive(false);
        reward3.SetActive(false);
        reward1B.SetActive(false);
        reward2B.SetActive(false);
        reward3B.SetActive(false);
        rewardCamera.SetActive(false);
        playerCamera.SetActive(true);
        playerC.enabled = true;
        anim.enabled = true;
        if (Title3.modeSelect)
        {
            bgm1.SetActive(false);
            bgm2.SetActive(false);
            bgm3.SetActive(false);
            bgmSpecial.SetActive(true);
            enemyMaster.SetActive(true);
        }
        else
        {
            bgm1.SetActive(true);
            bgm2.SetActive(false);
            bgm3.SetActive(false);
            bgmSpecial.SetActive(false);
            enemyMaster.SetActive(true);
        }
    }
    /// <summary>
    /// Runs one second after the timer expires. Each call costs 10 HP and restarts a full 30-second
    /// quest, even the call that empties health. At zero, control and enemies stop, the destroy
    /// effect plays for 0.6 seconds, and GameOver follows 2 seconds later.
    /// </summary>
    public void HPMinus()
    {
        // Player take damage
        anim.SetTrigger("Damage");
        health -= 10.0f;
        if (health <= 0)
        {
            health = 0;
            playerC.enabled = false;
            anim.enabled = false;
            audioSource.PlayOneShot(destroySound);
            enemyMaster.SetActive(false);
            GameObject d = Instantiate(destroyEffect, player.transform.position, Quaternion.identity);
            Destroy(d, 0.6f);
            Invoke("GameOver", 2);
        }
        beepEndOnce = false;
        hpBar.UpdateBar(health, HPMAX);
        timeRemaining = 30;
        questEnd = false;
        nextBeepTime = 29;
    }
    /// <summary>
    /// The inRanking guard makes repeated calls do nothing. Gems are saved and reloaded, the
    /// leaderboard run is closed with the kill count and level, and the ranking panel appears with
    /// the third music track.
    /// </summary>
    void GameOver()
    {
        if (!inRanking)
        {
            playerC.enabled = false;
            rewardCamera.GetComponent<AudioListener>().enabled = false;
            gemA.SaveGems();
            gemA.LoadGems();
            rewardCamera.SetActive(true);
            inRanking = true;
            bgm1.SetActive(false);
            bgm2.SetActive(false);
            bgmSpecial.SetActive(false);
            bgm3.SetActive(true);
            rankL.EndRun(0, killCount, m_level);
            rankingPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Entered from the gem screen. gameOverOK hands key handling to the F1/F2 block at the top of
    /// Update.
    /// </summary>
    void ToGameOverScreen()
    {
        if (!gameOverOK)
        {
            gameOverOK = true;
            gemOK = false;
            gemPanel.SetActive(false);
            gameOverPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Entered from the ranking screen. Clearing inRanking and setting gemOK switch Update to the
    /// gem branch.
    /// </summary>
    void ToGemScreen()
    {
        if (!gemOK)
        {
            gemOK = true;
            gemPanel.SetActive(true);
            rankingPanel.SetActive(false);
            inRanking = false;
        }
    }
    void ToTitle()
    {
        SceneManager.LoadScene("Title");
    }
    void GameEnd()
    {
        Application.Quit();
    }
    /// <summary>
    /// Adding one second rounds the display up. For example, 9.3 shows 00:10 and 0.4 shows 00:01.
    /// Because the timer is capped at 30, the minutes part stays at 00.
    /// </summary>
    private void DisplayTime(float timeToDisplay)
    {
        timeToDisplay += 1;
        float minutes = Mathf.FloorToInt(timeToDisplay / 60);
        float seconds = Mathf.FloorToInt(timeToDisplay % 60);
        countdownText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
    }
    void GameBegin()
    {
        gameStart = true;
        startPanel.SetActive(false);
    }
    /// <summary>
    /// Adds 5 seconds and resynchronises the beep threshold to one second below the new time before
    /// the 30 cap. Example: 8.2 becomes 13.2 with the next beep at 12.2. From 27, the time becomes
    /// 30 with the threshold at 31, and the threshold then drops by one per frame until it is below
    /// the time.
    /// </summary>
    public void TimePlus()
    {
        timeRemaining += 5;
        nextBeepTime = timeRemaining - 1;
        audioSource.PlayOneShot(timeUpSound);
        if (timeRemaining >= 30)
        {
            timeRemaining = 30;
        }
    }
    /// <summary>
    /// Filled in the Inspector. GetRandomRewards filters it by rank for each slot.
    /// </summary>
    public List<Reward> allRewards = new List<Reward>();
    Dictionary<int, float> rankProbability = new Dictionary<int, float>
    {
        { 1, 0.6f },  // Rank 1 (ノーマル) - 60%
        { 2, 0.3f },  // Rank 2 (レア)     - 30%
        { 3, 0.1f }   // Rank 3 (超レア)   - 10%
    };
    /// <summary>
    /// Worked values: level 1 gives 15+8+4 = 27, level 2 gives 15+16+13.93 ≈ 45, and level 10 gives
    /// 15+80+252.38 ≈ 347.
    /// </summary>
    int GetNeedExp(int level)
    {
        return Mathf.RoundToInt(15 + (level * 8) + (Mathf.Pow(level, 1.8f) * 4));
    }
    /// <summary>
    /// Exp gained during a reward still accumulates but cannot start a second level-up until a
    /// later call. Example: with need 27 and 25 held, gaining 5 reaches 30, levels up to need 45,
    /// and the surplus 3 is dropped because StartLevelUp zeroes m_exp.
    /// </summary>
    public void AddExp(float exp)
    {
        m_exp += exp;
        Debug.Log($"AddExp called: level={m_level}, gained={exp:F2}, totalExp={m_exp:F2}, need={m_needExp}");
        expBar.UpdateBar(m_exp, m_needExp);
        if (m_exp >= m_needExp && !inReward)
        {
            StartLevelUp();
        }
    }
    /// <summary>
    /// Pauses play for the reward screen. The controller, animator and enemies are switched off,
    /// the camera and music change, and one reward per rank is drawn with its icon, rank, name and
    /// value shown.
    /// </summary>
    void StartLevelUp()
    {
        inReward = true;
        // Show reward for level ups
        audioSource.PlayOneShot(levelUpSound);
        m_level++;
        m_prevNeedExp = m_needExp;
        m_needExp = GetNeedExp(m_level);
        m_exp = 0;
        playerCamera.SetActive(false);
        rewardCamera.SetActive(true);
        expBar.UpdateBar(m_exp, m_needExp);
        bgm1.SetActive(false);
        bgmSpecial.SetActive(false);
        bgm2.SetActive(true);
        reward1.SetActive(true);
        reward2.SetActive(true);
        reward3.SetActive(true);
        reward1B.SetActive(true);
        reward2B.SetActive(true);
        reward3B.SetActive(true);
        playerC.enabled = false;
        anim.enabled = false;
        // Add 1 to total HP
        HPMAX += 1;
        enemyMaster.SetActive(false);
        // Slot 1 always draws from rank 1, slot 2 from rank 2 and slot 3 from rank 3.
        choice1 = GetRandomRewards(1);
        choice2 = GetRandomRewards(2);
        choice3 = GetRandomRewards(3);
        rewardImage[0].sprite = choice1.icon;
        rewardImage[1].sprite = choice2.icon;
        rewardImage[2].sprite = choice3.icon;
        rankText[0].GetComponent<TextMeshProUGUI>().text = "RANK " + choice1.rank.ToString();
        rankText[1].GetComponent<TextMeshProUGUI>().text = "RANK " + choice2.rank.ToString();
        rankText[2].GetComponent<TextMeshProUGUI>().text = "RANK " + choice3.rank.ToString();
        rewardTypeText[0].GetComponent<TextMeshProUGUI>().text = choice1.name;
        rewardTypeText[1].GetComponent<TextMeshProUGUI>().text = choice2.name;
        rewardTypeText[2].GetComponent<TextMeshProUGUI>().text = choice3.name;
        // Values show with one decimal place, for example 1.5.
        rewardStatusText[0].GetComponent<TextMeshProUGUI>().text = choice1.value.ToString("f1");
        rewardStatusText[1].GetComponent<TextMeshProUGUI>().text = choice2.value.ToString("f1");
        rewardStatusText[2].GetComponent<TextMeshProUGUI>().text = choice3.value.ToString("f1");
    }
    /// <summary>
    /// Picks uniformly among rewards whose rank equals requestedRank, or returns null when that
    /// rank has none.
    /// </summary>
    Reward GetRandomRewards(int requestedRank)
    {
        List<Reward> available = allRewards.FindAll(r => r.rank == requestedRank);
        Debug.Log($"Requested Rank: {requestedRank}, Found {available.Count} rewards");

        if (available.Count == 0)
        {
            Debug.LogWarning("No rewards found for this rank!");
            return null;
        }

        int rnd = Random.Range(0, available.Count);
        Debug.Log($"Random index chosen: {rnd}, Reward name: {available[rnd].name}");

        return available[rnd];
    }
    Reward GetRandomRewardByRank(List<Reward> candidates)
    {
        while (candidates.Count > 0)
        {
            Reward picked = candidates[Random.Range(0, candidates.Count)];
            float prob = rankProbability.ContainsKey(picked.rank) ? rankProbability[picked.rank] : 0.1f;
            if (Random.value <= prob) return picked;
            else candidates.Remove(picked); // try again
        }
        return null; // fallback if none matched
    }
    /// <summary>
    /// Plays the pickup sound. Gem state is read back from LineBox through GetGemState.
    /// </summary>
    public void GetGem(int num)
    {
        audioSource.PlayOneShot(getGemSound);
    }
}
