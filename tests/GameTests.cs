/*
 * Runs the game's features end to end. Each test builds either just the objects it needs, made
 * with MainScene.Make, given field values through With<T> and then activated with
 * MainScene.Activate, or the whole scene with MainScene.Build. It then advances play with
 * MainScene.Run and checks positions, texts, sprites, sounds and counters. SceneTest clears the
 * engine around each test, saved prefs included. A key from Engine.Press only counts as down on
 * the next frame, so each press comes before a run.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : SceneTest
{
    static T Find<T>(string name) => MainScene.Find(name).GetComponent<T>();

    /// <summary>
    /// Matches by clip name; the built scene's clips share their sound ids, as the DayTheme1 and
    /// PopUp lookups show.
    /// </summary>
    static AudioSource Source(string clip) => Object.FindObjectsOfType<AudioSource>().First(s => s.clip.name == clip);

    /// <summary>
    /// Night lasts 1 s and day 2 s here. Space starts a night within 0.1 s; 1.2 s later it has
    /// turned to day once, with one reload and one counted day; 2.2 s more passes the day and a
    /// second night begins.
    /// </summary>
    [Fact]
    public void DayAndNightTurnByThemselvesAndAtSpace()
    {
        var world = MainScene.Make("World");
        var manager = world.With<WorldManager>(("dayLength", 2f), ("nightLength", 1f));
        var stats = world.With<PlayerStats>();
        MainScene.Make("WorldTest").With<TestWOrldTest>();
        MainScene.Activate();
        int nights = 0, days = 0, reloads = 0;
        manager.NightStarted += () => nights++;
        manager.DayStarted += () => days++;
        manager.ReloadNPCLogic += () => reloads++;
        Engine.Press(KeyCode.Space);
        MainScene.Run(0.1f);
        Assert.False(manager.isDay);
        MainScene.Run(1.2f);
        Assert.True(manager.isDay);
        Assert.Equal((1, 1, 1, 1), (nights, days, reloads, stats.Days));
        MainScene.Run(2.2f);
        Assert.False(manager.isDay);
        Assert.Equal(2, nights);
    }

    /// <summary>
    /// The night banner slides in to y -70 within 1 s with moon and night panel, and is back up at
    /// y 250 3 s later; daybreak must play either day theme and no night theme.
    /// </summary>
    [Fact]
    public void NightAndDayShowTheirBannerVisualsAndTheme()
    {
        MainScene.Build();
        MainScene.Run(0.1f);
        WorldManager.Instance.StartNight();
        MainScene.Run(1f);
        var panel = (RectTransform)MainScene.Find("BannerPanel").transform;
        Assert.Equal(-70f, panel.anchoredPosition.y, 3);
        Assert.Equal("Наступает ночь", Find<TMP_Text>("BannerText").text);
        Assert.Equal("Moon", Find<Image>("BannerIcon").sprite.name);
        Assert.Equal("NightPanel", Find<Image>("BannerBackground").sprite.name);
        Assert.Null(MainScene.Find("Sun"));
        MainScene.Run(3f);
        Assert.Equal(250f, panel.anchoredPosition.y, 3);
        WorldManager.Instance.StartDay();
        MainScene.Run(1f);
        Assert.Equal("Наступает утро", Find<TMP_Text>("BannerText").text);
        Assert.Equal("Sun", Find<Image>("BannerIcon").sprite.name);
        Assert.Null(MainScene.Find("Moon"));
        var audio = AudioManager.Instance;
        Assert.True(audio.IsPlaying("DayTheme1") || audio.IsPlaying("DayTheme2"));
        Assert.False(audio.IsPlaying("NightTheme1") || audio.IsPlaying("NightTheme2"));
    }

    /// <summary>
    /// Each Tab slides the menu within 0.5 s, first in to x 0 with the PopUp sound and the texts
    /// filled from the stats, then out to x -550.
    /// </summary>
    [Fact]
    public void TabSlidesTheMenuThatShowsStatsAndLimbHealth()
    {
        MainScene.Build();
        PlayerStats.Instance.Kills = 3;
        Engine.Press(KeyCode.Tab);
        MainScene.Run(0.5f);
        var panel = (RectTransform)MainScene.Find("MenuPanel").transform;
        Assert.Equal(0f, panel.anchoredPosition.x, 3);
        Assert.True(AudioManager.Instance.IsPlaying("PopUp"));
        Assert.Equal("3", Find<TMP_Text>("Kills").text);
        Assert.Equal("100%", Find<TMP_Text>("Head").text);
        Engine.Press(KeyCode.Tab);
        MainScene.Run(0.5f);
        Assert.Equal(-550f, panel.anchoredPosition.x, 3);
    }

    /// <summary>
    /// The scene starts with NightTheme1 playing, so pause, unpause and stop each show in
    /// IsPlaying; a 1 s random segment stops by itself before 1.1 s have passed.
    /// </summary>
    [Fact]
    public void AudioPlaysByIdAndKeepsTheMasterVolume()
    {
        MainScene.Build();
        var audio = AudioManager.Instance;
        Assert.True(audio.IsPlaying("NightTheme1"));
        audio.Pause("NightTheme1");
        Assert.False(audio.IsPlaying("NightTheme1"));
        audio.UnPause("NightTheme1");
        Assert.True(audio.IsPlaying("NightTheme1"));
        audio.Stop("NightTheme1");
        Assert.False(audio.IsPlaying("NightTheme1"));
        audio.SetVolume("PopUp", 0.2f);
        Assert.Equal(0.2f, Source("PopUp").volume);
        audio.PlayOneShot(Source("PopUp").clip);
        var shot = Object.FindObjectsOfType<AudioSource>().Single(s => s.name == "One shot audio");
        Assert.True(shot.isPlaying && shot.transform.position == Camera.main.transform.position);
        audio.PlayRandomSegment("DayTheme1", 1f);
        Assert.True(audio.IsPlaying("DayTheme1"));
        MainScene.Run(1.1f);
        Assert.False(audio.IsPlaying("DayTheme1"));

        // SetMasterVolume also saves the value as a pref, which only Engine.Clear empties, so a
        // new manager with a one-second clip (100 mono samples at 100 Hz) under NightTheme1 gets
        // 0.5 too.
        audio.SetMasterVolume(0.5f);
        Assert.Equal(0.5f, Source("DayTheme1").volume);
        Object.Destroy(audio.gameObject);
        var next = MainScene.Make("Audio").With<AudioManager>();
        next.sounds.Add(new Sound { id = "NightTheme1", clip = AudioClip.Create("Next", 100, 1, 100, false) });
        MainScene.Activate();
        Assert.Equal(0.5f, Source("Next").volume);
    }

    [Fact]
    public void AudioWarnsOfAnUnknownIdAndClampsTheMasterVolume()
    {
        MainScene.Build();
        // The unknown id is reported on the error stream that Log captures, and a master volume of
        // 3 is clamped to 1 both on the sources and in the pref.
        Assert.Contains("Sound 'Nope' not found.", Log(() => AudioManager.Instance.Play("Nope")));
        AudioManager.Instance.SetMasterVolume(3f);
        Assert.Equal(1f, Source("DayTheme1").volume);
        Assert.Equal(1f, PlayerPrefs.GetFloat("MasterVolume"));
    }

    /// <summary>
    /// With a step of 2, W and D move the player to (2, 0, 2); once canMove is cleared, S neither
    /// moves it nor counts, so Moves stays at 2.
    /// </summary>
    [Fact]
    public void WasdStepsThePlayerWhileItCanMove()
    {
        MainScene.Make("Stats").With<PlayerStats>();
        var player = MainScene.Make("Player").With<PlayerMovement>(("step", 2f));
        MainScene.Activate();
        Engine.Press(KeyCode.W);
        MainScene.Run(0.1f);
        Engine.Press(KeyCode.D);
        MainScene.Run(0.1f);
        player.canMove = false;
        Engine.Press(KeyCode.S);
        MainScene.Run(0.1f);
        Assert.Equal(new Vector3(2, 0, 2), player.transform.position);
        Assert.Equal(2, PlayerStats.Instance.Moves);
    }

    /// <summary>
    /// A is at the origin and B at z 5: the car reaches B by 1.1 s and A again 1 s later. Driving
    /// along +z, a turn of -450 degrees, which is -90 plus a full turn, points the forward at -x.
    /// Only the CharacterController is knocked, 6 up and 2 further away; the plain collider stays.
    /// </summary>
    [Fact]
    public void CarDrivesItsWaypointsInALoopAndKnocksOnlyThePlayer()
    {
        var points = new[] { MainScene.Make("A").transform, MainScene.Make("B", 0, 5).transform };
        var car = MainScene.Make("Car");
        car.With<CarMovement>(("points", points));
        car.With<CarHit>();
        var player = MainScene.Make("Player", 0, 1).With<CharacterController>();
        var other = MainScene.Make("Other", 0, 1).With<Collider>();
        MainScene.Activate();
        MainScene.Run(1.1f);
        Assert.Equal(points[1].position, car.transform.position);
        // Модель повёрнута на -450 градусов от направления движения
        Assert.True(Vector3.Distance(car.transform.forward, new Vector3(-1, 0, 0)) < 0.01f);
        MainScene.Run(1f);
        Assert.Equal(points[0].position, car.transform.position);
        car.SendMessage("OnTriggerEnter", player);
        car.SendMessage("OnTriggerEnter", other);
        Assert.Equal(new Vector3(0, 6, 3), player.transform.position);
        Assert.Equal(new Vector3(0, 0, 1), other.transform.position);
    }

    /// <summary>
    /// Tagging the camera MainCamera makes it Camera.main, whose forward the billboard must copy
    /// within one frame.
    /// </summary>
    [Fact]
    public void SpriteFacesTheMainCameraWay()
    {
        var camera = MainScene.Make("Camera");
        camera.tag = "MainCamera";
        camera.With<Camera>();
        camera.transform.rotation = Quaternion.Euler(30, 45, 0);
        var sprite = MainScene.Make("Sprite").With<Billboard>();
        MainScene.Activate();
        MainScene.Run(0.1f);
        Assert.True(sprite.transform.forward == camera.transform.forward);
    }

    /// <summary>
    /// With a 1 s glide, ReturnToGame is ignored while the camera moves and the button is hidden;
    /// at 1.3 s the camera is on the target, the button shows and ReturnToGame hides the intro.
    /// </summary>
    [Fact]
    public void IntroCameraGlidesToItsTargetAndOnlyThenLetsTheGameBack()
    {
        var camera = MainScene.Make("Camera", 0, -10).transform;
        var target = MainScene.Make("Target", 0, -4).transform;
        var button = MainScene.Make("Button");
        var intro = MainScene.Make("Intro").With<IntroUIAndCamera>(("cameraTransform", camera),
            ("cameraTarget", target), ("returnButton", button), ("moveTime", 1f));
        MainScene.Activate();
        MainScene.Run(0.5f);
        Assert.False(button.activeSelf);
        intro.gameObject.SendMessage("ReturnToGame");
        Assert.True(intro.gameObject.activeSelf);
        MainScene.Run(0.8f);
        Assert.Equal(target.position, camera.position);
        Assert.True(button.activeSelf);
        intro.gameObject.SendMessage("ReturnToGame");
        Assert.False(intro.gameObject.activeSelf);
    }

    /// <summary>
    /// The lid is still in place after 1.9 s. By 3.5 s it has slid to x 1.5, the WakeUp trigger is
    /// logged and the zombie is shown. By 4.6 s the zombie is hidden again at z 0.5.
    /// </summary>
    [Fact]
    public void GraveIntroOpensTheLidWakesAndJumpsTheZombieThenHidesIt()
    {
        var lid = MainScene.Make("Lid").transform;
        var zombie = MainScene.Make("Zombie");
        var grave = MainScene.Make("Grave").With<GraveIntro>(("coffinLid", lid), ("zombie", zombie.transform),
            ("zombieAnimator", zombie.With<Animator>()));
        MainScene.Activate();
        grave.gameObject.SendMessage("PlayIntro");
        MainScene.Run(1.9f);
        Assert.Equal(Vector3.zero, lid.position);
        string log = Log(() => MainScene.Run(1.6f));
        Assert.Equal(new Vector3(1.5f, 0, 0), lid.position);
        Assert.Contains("Zombie: Animator trigger WakeUp", log);
        Assert.True(zombie.activeSelf);
        MainScene.Run(1.1f);
        Assert.False(zombie.activeSelf);
        Assert.True(zombie.transform.position == new Vector3(0, 0, 0.5f));
    }

    /// <summary>
    /// Registering the builder lets LoadScene and GotToMain build MainScene. After the reload the
    /// old WorldManager equals null, as a destroyed object does, while the single AudioManager is
    /// kept and not duplicated.
    /// </summary>
    [Fact]
    public void GotToMainLoadsTheSceneAfreshKeepingTheAudio()
    {
        Engine.Register("MainScene", MainScene.Build);
        SceneManager.LoadScene("MainScene");
        var audio = AudioManager.Instance;
        var world = WorldManager.Instance;
        MainScene.Find("Menu").SendMessage("GotToMain");
        Assert.True(world == null);
        Assert.True(WorldManager.Instance != null);
        Assert.Same(audio, Assert.Single(Object.FindObjectsOfType<AudioManager>()));
    }

    /// <summary>
    /// Each limb's PartObject gives the matching part type, and a destroyed arm gives null.
    /// </summary>
    [Fact]
    public void NpcPartsGiveTheirLimbsAndNullForAMissingOne()
    {
        MainScene.Build();
        var parts = Find<NpcParts>("NPC1");
        Assert.IsType<Arm>(parts.GetPart(Body.LeftArm).GetComponent<PartObject>().GetBodyPart());
        Assert.IsType<Leg>(parts.GetPart(Body.RightLeg).GetComponent<PartObject>().GetBodyPart());
        Assert.IsType<Head>(parts.GetPart(Body.Head).GetComponent<PartObject>().GetBodyPart());
        Object.Destroy(parts.armRight);
        Assert.Null(parts.GetPart(Body.RightArm));
    }
}
