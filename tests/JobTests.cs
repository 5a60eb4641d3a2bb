/*
 * Each test starts a scene through Play, drives it with the text commands that Play.Do passes on
 * to Program.Do, and checks the active objects, scene name, log text, sprites or data that result.
 * Play.Start resets the data path, log and scene every time, so a test may call it again to begin
 * afresh. Times in the checks are sums of the waits, counted from the 0.05 s that Start itself
 * waits. The tests run one at a time because Play and Host keep static state.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of the game, played through the example's scenes.</summary>
public class JobTests
{
    /// <summary>
    /// Reads the label of the first active object of that name; it throws if none is active or it
    /// has no TextMeshProUGUI.
    /// </summary>
    static string Text(string name) => Play.Obj(name).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void MainMenu()
    {
        Play.Start();
        Assert.Contains("plays MainBGM (loop)", Play.Log.ToString());
        Play.Do("click Credits");
        Assert.NotNull(Play.Obj("CreditsPanel"));
        Play.Do("click CloseCredits");
        Assert.Null(Play.Obj("CreditsPanel"));
        Play.Do("click Options");
        Assert.NotNull(Play.Obj("OptionUI"));
        Play.Do("click Exit");
        // Host.Quit records the Exit click, and the test then restarts the menu to try the Play
        // button.
        Assert.True(Host.Quit);

        Play.Start();
        Play.Do("click Play", "wait 0.05");
        Assert.Equal("Cutscene", Play.Scene);
    }

    [Fact]
    public void StartRunsTheFirstFrameBeforeTheFirstCommand()
    {
        // Runs a script file through Program.Main instead of Play, capturing Host.Out; the click
        // on Credits only works, and show only lists CreditsPanel, if the scene's first frame ran
        // before that command.
        var file = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(file, "click Credits\nwait 0.5\nshow\n");
        Host.Out = new System.IO.StringWriter();
        Program.Main(new[] { file });
        Assert.Contains("CreditsPanel at", Host.Out.ToString());
    }

    [Fact]
    public void Options()
    {
        Play.Start();
        // 0.756 is expected to read 75% on the label, while the Button sound logged after Close
        // shows volume 0.76, so the label and the log round differently.
        Play.Do("click Options", "slide BGMSlider 0.5", "slide SFXSlider 0.756");
        Assert.Equal("50%", Text("BGMText"));
        Assert.Equal("75%", Text("SFXText"));
        Play.Do("click Close");
        Assert.Null(Play.Obj("OptionUI"));
        Assert.Contains("plays Button once at volume 0.76", Play.Log.ToString());

        // A 2.1 s hold skips the cutscene; the BGM volume of 0.5 set in the menu must carry into
        // Main, and just one AudioManager may exist afterwards.
        Play.Do("click Play", "wait 0.1", "down", "wait 2.1", "up", "wait 0.1");
        Assert.Equal("Main", Play.Scene);
        Assert.Contains("plays GameBGM (loop) at volume 0.5", Play.Log.ToString());
        Assert.Single(Play.All<AudioManager>());
    }

    [Fact]
    public void TitleBubbles()
    {
        Play.Start();
        // Single throws unless exactly one LogoBubble is on the title at start.
        var bubble = Play.All<LogoBubble>().Single();
        Assert.StartsWith("LogoBubble", bubble.GetComponent<Image>().sprite.name);
        float y = bubble.transform.position.y;
        Play.Do("wait 0.3");
        Assert.True(bubble.transform.position.y < y);

        var at = bubble.transform.position;
        // The pointer is put on the bubble, pressed, then moved to screen point (300, 400); the
        // bubble must follow within 0.5 in x and 5 in y, while LogoBubbleChaser sits exactly on
        // the pointer.
        Play.Do($"mouse {at.x} {at.y}", "down", "wait 0.05", "mouse 300 400", "wait 0.02");
        Assert.Equal(300, bubble.transform.position.x, 0.5);
        Assert.Equal(400, bubble.transform.position.y, 5.0);
        Assert.Equal(new Vector3(300, 400, 0), Play.Obj("LogoBubbleChaser").transform.position);
        // Three seconds after release the dragged bubble is destroyed, which Unity's == null
        // reports, and 2 to 8 bubbles are on screen.
        Play.Do("up", "wait 3");
        Assert.True(bubble == null);
        Assert.InRange(Play.All<LogoBubble>().Length, 2, 8);
    }

    [Fact]
    public void Cutscene()
    {
        Play.Start();
        // One second after Play the first slide is zoomed past 1.05 and offset about 50 units,
        // give or take 10; 2.1 s after Play the second slide shows.
        Play.Do("click Play", "wait 1");
        var display = Play.Obj("Display").GetComponent<Image>();
        Assert.Equal("Slide1", display.sprite.name);
        Assert.True(display.transform.localScale.x > 1.05f);
        Assert.Equal(50, display.transform.localPosition.magnitude, 10.0);
        Play.Do("wait 1.1");
        Assert.Equal("Slide2", display.sprite.name);
        // By 6.1 s after the click the cutscene has ended by itself.
        Play.Do("wait 4");
        Assert.Equal("Main", Play.Scene);

        Play.Start();
        Play.Do("click Play", "wait 0.1", "down", "wait 1");
        var ball = Play.Obj("SkipBall").GetComponent<Image>();
        // A 1 s hold fills SkipBall to about half, so a full hold is about 2 s; release empties
        // it, and a fresh 2.05 s hold reaches Main.
        Assert.Equal(0.5, ball.fillAmount, 0.05);
        Play.Do("up", "wait 0.05");
        Assert.Equal(0, ball.fillAmount);
        Play.Do("down", "wait 2.05");
        Assert.Equal("Main", Play.Scene);
    }

    [Fact]
    public void GameData()
    {
        Play.Start("Main", ("totalLifeTime", 42));
        Assert.Equal(42, Play.Obj("LifeSlider").GetComponent<Slider>().maxValue);

        // Points the data path at an empty folder and reloads: the not-found message is logged and
        // the values read before stay, so the total is still 42.
        Application.streamingAssetsPath = System.IO.Directory.CreateTempSubdirectory().FullName;
        GameManager.Instance.dataLoader.LoadGameData();
        Assert.Contains("게임 데이터를 찾을 수 없습니다", Play.Log.ToString());
        Assert.Equal(42, GameManager.Instance.dataLoader.gameData.GetTotalLifeTime());
    }

    [Fact]
    public void PlayLoop()
    {
        // With 12 s of life, a stage every 5 s and a customer every 1 s: life is 11 at 1 s, one
        // customer and max count 2 at 3 s, two customers and max count 3 after the stage-up,
        // GameOver at 12.1 s.
        Play.Start("Main", ("totalLifeTime", 12), ("stageLevelUpTimeInterval", 5), ("customerSpawnTimeInterval", 1));
        Play.Do("wait 1");
        Assert.Equal(11, Play.Life, 0.1);
        Play.Do("wait 2");
        Assert.Single(Play.All<Customer>());
        Assert.Equal(2, GameManager.Instance.bubbleRequestMaxCount);
        Play.Do("wait 3");
        Assert.Equal(2, Play.All<Customer>().Length);
        Assert.Equal(3, GameManager.Instance.bubbleRequestMaxCount);
        Play.Do("wait 6.1");
        Assert.Equal("GameOver", Play.Scene);
    }

    [Fact]
    public void Customers()
    {
        // No customer is expected in the first 3.9 s; with badCustomerRate -1 the body must be one
        // of the ordinary ones.
        Play.Start("Main", ("badCustomerRate", -1));
        Play.Do("wait 3.9");
        Assert.Empty(Play.All<Customer>());
        var customer = Play.WaitForCustomer();
        Assert.StartsWith("Seat", customer.transform.parent.name);
        var body = Play.Child(customer, "Body").GetComponent<SpriteRenderer>().sprite.name;
        Assert.Contains(body, new[] { "BodyA", "BodyB", "GrannyBody" });
        var dots = Play.All<SpeechBalloonBubble>();
        Assert.InRange(dots.Length, 1, 2);
        // Each dot's colour is at most Green, and its sprite is that colour's name followed by
        // Dot.
        Assert.All(dots, d => Assert.True(d.color <= Bubble.Color.Green));
        Assert.All(dots, d => Assert.Equal(d.color + "Dot", d.GetComponent<SpriteRenderer>().sprite.name));

        var eye = Play.Child(customer, "Eye").GetComponent<SpriteRenderer>();
        while (customer.timeLeft > 7.1f) Play.Do("wait 0.1");
        Assert.DoesNotContain("Angry", eye.sprite.name);
        Play.Do("wait 0.2");
        Assert.Contains("AngryEye", eye.sprite.name);
        while (customer.timeLeft > 0) Play.Do("wait 0.1");
        Assert.Equal("BadBalloon", Play.Obj("SpeechBalloon(Clone)").GetComponent<SpriteRenderer>().sprite.name);
        Play.Do("wait 1.6");
        Assert.True(customer == null);
    }

    [Fact]
    public void PickingBubbles()
    {
        Play.Start("Main");
        Play.Section(left: true);
        var bubble = Play.Pick(Bubble.Color.Red);
        Assert.Equal(Bubble.EnvState.Straw, bubble.envState);
        Assert.Equal("LeftStraw", bubble.transform.parent.name);
        // One cup bubble went to LeftStraw and 20 stay in the cup, so the cup held 21.
        Assert.Equal(20, Play.All<Bubble>().Count(b => b.envState == Bubble.EnvState.Cup));
    }

    [Fact]
    public void SectionsAndCamera()
    {
        Play.Start("Main");
        var camera = Camera.main.transform;
        var layer = Play.Obj("FarLayer").transform;
        float camX = camera.position.x, layerX = layer.position.x;
        Play.Section(left: true);
        // The left section puts the camera at x 3 and moves FarLayer by 0.8 of the camera's shift;
        // the right section puts it at 15.57.
        Assert.Equal(3, camera.position.x, 0.01);
        Assert.Equal(layerX + (3 - camX) * 0.8f, layer.position.x, 0.01);
        var bubble = Play.Pick(Bubble.Color.Blue);
        Play.Section(left: false);
        Assert.Equal(15.57, camera.position.x, 0.01);
        // The picked bubble moves over to RightStraw, and no LeftStraw stays active.
        Assert.Equal("RightStraw", bubble.transform.parent.name);
        Assert.Null(Play.Obj("LeftStraw"));
    }

    [Fact]
    public void Serving()
    {
        Play.Start("Main", ("badCustomerRate", -1));
        var customer = Play.WaitForCustomer();
        var colors = Play.All<SpeechBalloonBubble>().Select(d => d.color).ToList();
        Play.Section(left: true);
        foreach (var color in colors) Play.Pick(color);
        Play.Section(left: false);
        float life = Play.Life;
        // Each Fire waits 2.1 s while life runs down, so with two dots life ends near life + 5 -
        // 4.2, the +5 coming from the served order.
        foreach (var color in colors) Play.Fire(customer.transform.position);
        Assert.Empty(Play.All<SpeechBalloonBubble>());
        Assert.Equal(life + 5 - 2.1 * colors.Count, Play.Life, 0.1);
        Assert.Equal("+5", Text("ScoreText"));
        Assert.Contains("HappyEye", Play.Child(customer, "Eye").GetComponent<SpriteRenderer>().sprite.name);
        Play.Do("wait 2");
        // ScoreText showed +5 and is gone 2 s later, as is the happy customer.
        Assert.Null(Play.Obj("ScoreText"));
        Assert.True(customer == null);
    }

    [Fact]
    public void BadCustomers()
    {
        // Rates of 100 make the customer bad and all cup bubbles stones; 20 s of wait per bubble
        // keeps it seated through the test.
        Play.Start("Main", ("badCustomerRate", 100), ("spawnRateBubbleToStone", 100), ("customerWaitMinTimePerBubble", 20));
        var customer = Play.WaitForCustomer();
        Assert.True(customer.isBad);
        Assert.Equal("BadBody", Play.Child(customer, "Body").GetComponent<SpriteRenderer>().sprite.name);
        var balloon = Play.Obj("SpeechBalloon(Clone)").GetComponent<SpriteRenderer>();
        string complaint = balloon.sprite.name;
        Play.Do("wait 1.5");
        Assert.StartsWith("Complaint", balloon.sprite.name);
        // Within 1.5 s the balloon swaps to a different Complaint sprite.
        Assert.NotEqual(complaint, balloon.sprite.name);

        Play.Section(left: true);
        Play.Pick(Bubble.Color.Black);
        Play.Section(left: false);
        float life = Play.Life;
        Play.Fire(customer.transform.position);
        Play.Do("wait 0.5");
        // The served bad customer is tilted; life gains 5, less the 2.1 s of Fire and 0.5 s of
        // waiting.
        Assert.NotEqual(0, customer.transform.eulerAngles.z);
        Assert.Equal(life + 5 - 2.6, Play.Life, 0.1);
        Play.Do("wait 1");
        Assert.True(customer == null);
    }

    [Fact]
    public void Pause()
    {
        Play.Start("Main");
        Play.Do("key Escape", "wait 0.05");
        Assert.NotNull(Play.Obj("PauseUI"));
        float life = Play.Life;
        Play.Do("wait 1");
        // While PauseUI is up, life does not change at all.
        Assert.Equal(life, Play.Life);
        Play.Do("key Escape", "wait 1");
        Assert.Null(Play.Obj("PauseUI"));
        Assert.True(Play.Life < life - 0.9);

        Play.Do("key Escape", "wait 0.05", "click Options");
        Assert.NotNull(Play.Obj("OptionUI"));
        // Escape over Options opened from pause still leaves PauseUI up.
        Play.Do("key Escape", "wait 0.05");
        Assert.NotNull(Play.Obj("PauseUI"));
        Play.Do("click Close", "click Main", "wait 0.05");
        Assert.Equal("MainMenu", Play.Scene);
        // Leaving to MainMenu from pause must put timeScale back to 1.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void GameOver()
    {
        Play.Start("Main", ("totalLifeTime", 2.5));
        Play.Do("wait 2.6");
        Assert.Equal("GameOver", Play.Scene);
        Assert.Contains("plays GameOver once", Play.Log.ToString());
        // With 2.5 s of life, the result text reports 2 whole seconds.
        Assert.Equal("You served tea for 2 seconds!", Text("Text"));
        Play.Do("click Restart", "wait 0.05");
        Assert.Equal("Main", Play.Scene);
        // Restart reloads Main with the same data, so life is back at 2.5.
        Assert.Equal(2.5, Play.Life, 0.1);
        Play.Do("wait 2.6", "click Main", "wait 0.05");
        Assert.Equal("MainMenu", Play.Scene);
    }

    [Fact]
    public void Scenery()
    {
        Play.Start("Main");
        var shadow = Play.Obj("ShadowMan").transform;
        var scroller = Play.Obj("Background").GetComponent<RawImage>();
        var start = shadow.localPosition;
        Play.Do("wait 50");
        // Over 50 s ShadowMan must move, staying between x -4 and 6 and at most 0.07 above its
        // start.
        Assert.NotEqual(start.x, shadow.localPosition.x);
        Assert.InRange(shadow.localPosition.x, -4, 6);
        Assert.InRange(shadow.localPosition.y, start.y, start.y + 0.07f);

        Play.Do("key Escape", "wait 0.05");
        var paused = shadow.localPosition;
        float uv = scroller.uvRect.position.x;
        Play.Do("wait 1");
        Assert.Equal(paused, shadow.localPosition);
        // While paused the figure stands still but the background still scrolls, by 0.02 in one
        // second.
        Assert.Equal(uv + 0.02f, scroller.uvRect.position.x, 0.001);

        // Game over while a customer comes in and after the figure is gone: their delayed calls die with them.
        Play.Start("Main", ("totalLifeTime", 4.5));
        Object.Destroy(Play.Obj("ShadowMan"));
        // Passes if five seconds run to game over without an exception.
        Play.Do("wait 5");
    }
}
