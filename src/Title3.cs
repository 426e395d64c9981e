/*
 * Runs the title screen. The special button is shown only when the saved SP flag is 1, the start
 * button is focused for controller use, and a Select sound is attached to every listed button.
 * Public button handlers set the static modeSelect and strongNewGame flags, which outlive the
 * scene load, and then load Main after three seconds. Joystick button 3 erases all saved
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Title3 : MonoBehaviour
{
    public AudioClip button;
    public Button startButton;
    AudioSource audioSource;
    bool buttonOnce;
    public static bool modeSelect;
    public static bool strongNewGame;
    bool selected = false;
    public static bool effectState;

    // Start is called before the first frame update

    public GameObject[] buttons; // タイトル画面のボタン配列
    private int selectedIndex = 0; // 現在の選択インデックス
    public AudioSource buttonSound; // ボタン効果音
    public GameObject specialButton;

    void Start()
    {
        Cursor.visible = false;
        // strongNewGame is true only when the key exists and holds 1; any other value or a missing
        // key gives false.
        if (PlayerPrefs.HasKey("SP"))
        {
            // SP が 1（trueのこと）
            if (PlayerPrefs.GetInt("SP") == 1)
                strongNewGame = true;
            // SPデータが1以外
            else
                strongNewGame = false;
        }
        else
        {
            strongNewGame = false;
        }
        if (strongNewGame)
        {
            specialButton.SetActive(true);
        }
        else
        {
            specialButton.SetActive(false);
        }
        startButton.Select();
        audioSource = GetComponent<AudioSource>();
        

        foreach (GameObject button in buttons)
        {
            // An EventTrigger is added to each button on every Start, calling PlayButtonSound
            // whenever navigation selects that button.
            EventTrigger trigger = button.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Select; // Selectイベントを監視
            entry.callback.AddListener((data) => { PlayButtonSound(); });

            trigger.triggers.Add(entry);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // DeleteAll removes every PlayerPrefs key, such as GemsOwned, the leaderboard keys and SP.
        // buttonOnce blocks repeats for one second.
        if (Input.GetKeyDown(KeyCode.Joystick1Button3) && !buttonOnce)
        {
            buttonOnce = true;
            audioSource.PlayOneShot(button);
            PlayerPrefs.DeleteAll();
            Invoke("ButtonDelay", 1f);
        }
    }

    void GameStart()
    {
        SceneManager.LoadScene("Main");
    }

    void End()
    {
        Application.Quit();
    }


    /// <summary>
    /// The three start handlers differ only in their flags. GameBegin clears both, StrongGameBegin
    /// sets only strongNewGame, and Continue sets only modeSelect, which makes LineBox skip gem
    /// drops.
    /// </summary>
    public void GameBegin()
    {
        audioSource.PlayOneShot(button);
        modeSelect = false;
        strongNewGame = false;
        Invoke("GameStart", 3f);

    }

    public void StrongGameBegin()
    {
        audioSource.PlayOneShot(button);
        modeSelect = false;
        strongNewGame = true;
        Invoke("GameStart", 3f);
    }

    public void Continue()
    {
        audioSource.PlayOneShot(button);
        modeSelect = true;
        strongNewGame = false;
        Invoke("GameStart", 3f);
    }

    public void GameEnd()
    {
        audioSource.PlayOneShot(button);
        Invoke("End", 3f);
    }

    public void OptionSetting()
    {
        audioSource.PlayOneShot(button);
        Invoke("ToOption", 1f);
    }

    void ToOption()
    {
        SceneManager.LoadScene("Options");
    }
    void ButtonDelay()
    {
        buttonOnce = false;
    }

    void PlayButtonSound()
    {
        if (buttonSound != null)
        {
            buttonSound.Play();
        }
    }
}
