// The game's start: runs the player loop on the stand-in from the Logo scene, takes the player's
// keys from standard input one line at a time, and prints what the player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Turns each line of standard input into simulated frames. "wait S" steps S seconds of frames, and
// "hold ARROW S" holds an axis at plus or minus 1 for S seconds and then lets it go. "press KEY"
// downs a key for one step, and "click NAME" selects and invokes an active title button; any other
// line is reported and skipped. After each command that ran, View reads the live objects and
// prints the scene name, the title buttons and, in Main, the GameManager's panels, bars, cards,
// ranking and gems. The loop ends at end of input or once the quitting event sets quit.
bool quit = false;
Application.quitting += () =>
{
    quit = true;
    Console.WriteLine("quit");
};
// Subscribed before Scenes.Start, so the first load (Logo) is printed too. Handlers run in
// subscription order, so this line prints before Scenes' Build handler builds the scene.
SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene: " + scene.name);
Scenes.Start();
// Maps arrow words to an axis and a value for "hold"; any other arrow word makes the line
// unreadable.
var arrows = new Dictionary<string, (string axis, float value)>
{
    ["left"] = ("Horizontal", -1), ["right"] = ("Horizontal", 1), ["up"] = ("Vertical", 1), ["down"] = ("Vertical", -1),
};

string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    float seconds = 0;
    // seconds is shared by the wait and hold branches. Parsing uses the invariant culture, so
    // "0.5" reads the same under any locale.
    if (words is ["wait", var s] && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        Frames(seconds);
    else if (words is ["hold", var arrow, var h] && arrows.TryGetValue(arrow, out var held)
        && float.TryParse(h, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
    {
        Input.SetAxis(held.axis, held.value);
        Frames(seconds);
        // SetAxis holds its value until set again, so without this reset the player would keep
        // moving through every later command.
        Input.SetAxis(held.axis, 0);
    }
    else if (words is ["press", var k] && Enum.TryParse<KeyCode>(k, out var key))
    {
        Input.PressKey(key);
        // One step lets the game's scripts see the key down in a frame.
        Engine.Step();
    }
    else if (words[0] == "click" && words.Length > 1)
    {
        var name = string.Join(" ", words.Skip(1));
        // Only buttons of Title3 that are active in the hierarchy match, by the full name after
        // "click", so "click New Game" finds the button named New Game. Outside Title, Find gives
        // null, and the ?. makes button null.
        var button = GameObject.Find("Title")?.GetComponent<Title3>().buttons.FirstOrDefault(b => b.name == name && b.activeInHierarchy);
        if (button == null)
        {
            Console.WriteLine("no button to click: " + name);
            continue;
        }
        // Select runs before onClick so that any EventTrigger Select callbacks on the button fire
        // first.
        button.GetComponent<Button>().Select();
        button.GetComponent<Button>().onClick.Invoke();
        Engine.Step();
    }
    else
    {
        Console.WriteLine("cannot read: " + line);
        // Skips the view print, since nothing ran.
        continue;
    }
    Console.WriteLine(View());
}

void Frames(float seconds)
{
    // The frame count is seconds divided by Engine.FrameStep, rounded; if FrameStep were 0.02,
    // "wait 1" would run 50 steps. The quit check stops the steps early once the game quits.
    for (int i = 0; i < Math.Round(seconds / Engine.FrameStep) && !quit; i++) Engine.Step();
}

static string View()
{
    var view = new List<string> { "[" + SceneManager.GetActiveScene().name + "]" };
    var title = GameObject.Find("Title")?.GetComponent<Title3>();
    if (title != null) view.Add("buttons: " + string.Join(", ", title.buttons.Where(b => b.activeInHierarchy).Select(b => b.name)));
    var gm = GameObject.Find("GameManager")?.GetComponent<GameManager>();
    if (gm != null)
    {
        // Each of these objects is listed by name only while it is active in the hierarchy; the
        // countdown contributes its text's GameObject.
        var shown = new[] { gm.startPanel, gm.rankingPanel, gm.gemPanel, gm.gameOverPanel, gm.reward1, gm.reward2, gm.reward3,
            gm.bgm1, gm.bgm2, gm.bgm3, gm.bgmSpecial, gm.stageNormal, gm.stageSpecial, gm.countdownText.gameObject };
        view.Add("showing: " + string.Join(", ", shown.Where(o => o.activeInHierarchy).Select(o => o.name)));
        view.Add($"time {gm.countdownText.text} HP {gm.hpBar.current}/{gm.hpBar.max} EXP {gm.expBar.current:0.#}/{gm.expBar.max}"
            + $" player {gm.player.transform.position} enemies {GameObject.FindGameObjectsWithTag("Enemy").Length}");
        // Adds a card line only for each reward object that is active, reading rankText,
        // rewardTypeText and rewardStatusText at the same index.
        foreach (var i in new[] { 0, 1, 2 }.Where(i => new[] { gm.reward1, gm.reward2, gm.reward3 }[i].activeInHierarchy))
            view.Add($"card {i + 1}: " + string.Join(" ", new[] { gm.rankText[i], gm.rewardTypeText[i], gm.rewardStatusText[i] }
                .Select(o => o.GetComponent<TMPro.TextMeshProUGUI>().text)));
        var ranking = gm.rankingObj.GetComponent<TresureLeaderboard2>();
        // Ranking rows pair rankTexts[i] with treasureTexts[i], so both arrays must be the same
        // length.
        if (gm.rankingPanel.activeInHierarchy)
            view.Add("ranking (" + ranking.modeText.text + "): " + string.Join(", ", ranking.rankTexts.Select((t, i) => t.text + " " + ranking.treasureTexts[i].text)));
        // A slot counts as owned when its sprite differs from defaultSprite.
        if (gm.gemPanel.activeInHierarchy)
            view.Add($"gems: {gm.gemImage.Count(image => image.sprite != gm.defaultSprite)} of {gm.gemImage.Length}");
    }
    // The newline plus two spaces indents every line after the scene name beneath it.
    return string.Join(Environment.NewLine + "  ", view);
}
