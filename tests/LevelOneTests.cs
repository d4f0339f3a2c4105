/*
 * Drives the menu and level one through the engine host: each test loads a scene, switches off or
 * places the players, advances time with Step or Run, then checks positions, velocities, private
 * blood values, animator flags and audio. Spy is added to prefabs at runtime so that every copy
 * the game later instantiates lands in a static list that tests count or inspect. Box builds
 * tagged trigger objects such as Snow patches or extra switch parts, and the small helpers read or
 * set transforms so the asserts stay short.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static UnityEngine.Host;

public class LevelOneTests : EngineTest
{
    // On a prefab: records each copy the game makes.
    public class Spy : MonoBehaviour
    {
        /// <summary>
        /// Static, so it outlives a single test; the constructor empties it, and tests running one
        /// at a time keep other tests from adding to it meanwhile.
        /// </summary>
        public static readonly List<GameObject> Made = new();
        void Awake() => Made.Add(gameObject);
    }

    /// <summary>
    /// Read through Scenes on every use, so after a scene reload these return the new scene's
    /// players rather than destroyed ones.
    /// </summary>
    static Player_Klee klee => Scenes.klee;
    static Player_Kaeya kaeya => Scenes.kaeya;

    public LevelOneTests() => Spy.Made.Clear();

    /// <summary>
    /// Turning a player off keeps its walking, collisions and damage out of a test that is about
    /// something else.
    /// </summary>
    void Level(bool kleeOn = true, bool kaeyaOn = true)
    {
        Load(1);
        klee.gameObject.SetActive(kleeOn);
        kaeya.gameObject.SetActive(kaeyaOn);
    }

    static void At(Component c, float x, float y = 0) => c.transform.position = new(x, y, 0);
    static float X(Component c) => c.transform.position.x;
    static float Y(Component c) => c.transform.position.y;
    static Rigidbody2D Body(Component c) => c.GetComponent<Rigidbody2D>();
    static string Scene() => SceneManager.GetActiveScene().name;
    /// <summary>
    /// The field is non-public and looked up on the runtime type, so any player class declaring a
    /// float BloodValue works; the cast fails if the field has another type.
    /// </summary>
    static float Blood(object p) => (float)p.GetType().GetField("BloodValue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
    static bool Dead(GameObject effect) => effect.GetComponentInChildren<Animator>().GetBool("isDead");
    /// <summary>
    /// 0.6 units over a player's origin, so a dropped item falls onto that player within the first
    /// 0.1 s.
    /// </summary>
    static Vector3 Above(Component c) => c.transform.position + new Vector3(0, 0.6f, 0);

    /// <summary>
    /// Takes the item prefab by index from the DaWei prefab held by BirthDawei; the tests use
    /// styles 0 to 2.
    /// </summary>
    static DaWeiItem Drop(int style, Vector3 at) => Object.Instantiate(
        Find<BirthDawei>().DaWeiPrefab.GetComponent<DaWei>().itemPrefab[style], at, Quaternion.identity).GetComponent<DaWeiItem>();

    // A 1x1 trigger with a weightless body, built as a scene object.
    static T Box<T>(float x, float y, string tag, System.Action<T> set = null) where T : Component
    {
        T t = null;
        Host.Build(() =>
        {
            var g = new GameObject(tag, typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SpriteRenderer)) { tag = tag };
            (g.GetComponent<BoxCollider2D>().isTrigger, Body(g.transform).gravityScale) = (true, 0);
            At(g.transform, x, y);
            // Types every such object already has, such as Transform, are reused; other components
            // such as SwitchOn or FireChicken are added.
            t = g.GetComponent<T>() ?? g.AddComponent<T>();
            // Runs before Box returns, so the caller can wire fields such as a switch reference on
            // the new component.
            set?.Invoke(t);
        });
        return t;
    }

    [Fact]
    public void MenuButtonsLoadTheirScenes()
    {
        Load(0);
        MenuController menu = Find<MenuController>();
        menu.OpenLevel1();
        Step();
        Player_Klee k = klee;
        Run(0.2f);
        // Within 0.2 s the menu has been destroyed by the load and Klee has not yet walked past x
        // 2.5.
        Assert.True(Scene() == "Level1" && menu == null && X(k) < 2.5f);
        Press(m => m.BackToMenu());
        // Returning to the menu destroys level one's objects, including the player and the game
        // controller that Scenes points at.
        Assert.True(Scene() == "Menu" && k == null && Scenes.gameController == null);
        Press(m => m.OpenLevel2());
        Assert.True(Scene() == "SkiSafari" && Find<SnowMonster>() != null);

        // A second visit to each level is played by that scene's own controller.
        Press(m => m.BackToMenu());
        // The ski level pauses with timeScale 0 on its first frame; back at the menu, time must
        // run normally again.
        Assert.Equal(1, Time.timeScale);
        Press(m => m.OpenLevel2());
        Find<ZippyTerrain2DCameraFollow>().StartFollow();
        Run(2);
        // StartFollow starts the ski run, so after 2 s the monster has started and moved right of
        // x 1.
        Assert.True(Scenes.monster.isStart && X(Scenes.monster) > 1);
        Press(m => m.BackToMenu());
        Press(m => m.OpenLevel1());
        klee.gameObject.SetActive(false);
        At(kaeya, -17.2f);
        Run(4.5f);
        // Kaeya starts at the door's x of -17.2; by 4.5 s the victory sequence that takes about
        // 4.1 s in the door test has finished.
        Assert.True(Scenes.gameController.victoryCanvasGroup.alpha == 1 && Scenes.gameController.videoPlayer.isPlaying);
    }

    /// <summary>
    /// Looks the menu up again on each press because every load of the menu scene makes a new
    /// MenuController; the step lets the load take effect.
    /// </summary>
    static void Press(System.Action<MenuController> button)
    {
        button(Find<MenuController>());
        Step();
    }

    [Fact]
    public void PlayersWalkWithTheirHeadsAndKaeyaJumps()
    {
        Level();
        klee.moveX = 1;
        Run(0.5f);
        // With moveX 1 Klee moves at 5 units/s, so 0.5 s adds about 2.5 units, bringing it to
        // about 5.5.
        Assert.Equal(5.5f, X(klee), 0.05f);
        Assert.Equal(new Vector2(5, -5), new Vector2(Body(klee).velocity.x, Body(kaeya).velocity.x));
        // Klee moving right at +5 shows head sprite 1, while Kaeya, moving left at -5, shows
        // sprite 2.
        Assert.True(klee.KleeHead.sprite == klee.KleeHeadSprites[1] && kaeya.KleeHead.sprite == kaeya.KleeHeadSprites[2]);
        SetKey(KeyCode.UpArrow, true);
        Step();
        // One frame after the up arrow goes down, Kaeya has a vertical velocity of about 10 and
        // plays clip 3.
        Assert.Equal(10, Body(kaeya).velocity.y, 0.5f);
        Assert.True(kaeya.audioSource.clip == kaeya.audioClips[3] && kaeya.audioSource.isPlaying);
    }

    [Fact]
    public void ItemHurtsAndWaterKillsWithTheDeathEffect()
    {
        Level();
        // Damage of 100 empties the bar and shows the death image at once.
        kaeya.GetDamage(100);
        Assert.True(kaeya.DeathImage.activeSelf && kaeya.BloodImage.fillAmount == 0);
        Scenes.gameController.DeathPrefab.AddComponent<Spy>();
        // Keeps Klee still so the item dropped above it lands on it.
        klee.isMoving = false;
        DaWeiItem item = Drop(0, Above(klee));
        Run(0.1f);
        // An item hit costs 10: 100 becomes 90, and the bar shows 90 / 100 = 0.9.
        Assert.Equal(90, Blood(klee));
        Assert.Equal(0.9f, klee.BloodImage.fillAmount);
        Assert.Contains(klee.audioSource.clip, klee.audioClips[6..8]);
        Assert.True(klee.audioSource.isPlaying && item.deathEffect.gameObject.activeSelf && item.deathEffect.isPlaying && !item.GetComponent<SpriteRenderer>().enabled);
        // The hit item stays, hidden, for about 1 s while its effect plays, and is gone by 1.05 s.
        Run(0.9f);
        Assert.True(item != null);
        Run(0.05f);
        Assert.True(item == null);

        // Klee starts at the water's edge and walks into it, so the death effect appears between x
        // -13 and -12.6.
        At(klee, -12.6f);
        klee.isMoving = true;
        Run(0.1f);
        GameObject effect = Assert.Single(Spy.Made);
        Assert.InRange(X(effect.transform), -13, -12.6f);
        Assert.True(Dead(effect) && klee.DeathImage.activeSelf && klee.BloodImage.fillAmount == 0);
        Assert.False(klee.GetComponent<Collider2D>().enabled || Body(klee).simulated || klee.spriteRenderer.enabled || klee.KleeHead.enabled || klee.Bomb.gameObject.activeSelf);
        Assert.Contains(klee.audioSource.clip, klee.audioClips[4..6]);
        // After drowning, Klee's object is destroyed between 2.95 and 3.05 s.
        Run(2.85f);
        Assert.True(klee != null);
        Run(0.1f);
        Assert.True(klee == null);
    }

    [Fact]
    public void DaWeiWalksTurnsThrowsAndDies()
    {
        // Both players off so DaWei's items hit no one and DaWei takes no damage from them.
        Level(false, false);
        BirthDawei birth = Find<BirthDawei>();
        At(birth, 21);
        // Every item style gets a Spy, so each thrown item is recorded whatever style DaWei picks.
        foreach (GameObject item in birth.DaWeiPrefab.GetComponent<DaWei>().itemPrefab) item.AddComponent<Spy>();
        var throws = new List<(int f, Vector2 v, int s)>();
        for (int frame = 1; frame <= 230; frame++)
        {
            Step();
            // BirthDawei runs only while no DaWei exists, so exactly one DaWei walks during the
            // 230 frames.
            birth.enabled = Find<DaWei>() == null;
            // Records each item made since the last frame with the frame number, its launch
            // velocity and its style.
            for (int i = throws.Count; i < Spy.Made.Count; i++)
                throws.Add((frame, Body(Spy.Made[i].transform).velocity, Spy.Made[i].GetComponent<DaWeiItem>().ItemStyle));
        }
        DaWei daWei = Find<DaWei>();
        Assert.Equal(3, throws.Count);
        // Throws come 60 or 61 frames apart; the third throw's x velocity is reversed, so DaWei
        // turned between throws and stays left of x 23.7.
        Assert.All(new[] { throws[1].f - throws[0].f, throws[2].f - throws[1].f }, gap => Assert.InRange(gap, 60, 61));
        Assert.Equal(new[] { new Vector2(1, 1), new Vector2(-1, 1) }, new[] { throws[1].v, throws[2].v });
        Assert.Contains(throws, t => t.s != throws[0].s);
        Assert.True(X(daWei) < 23.7f);

        daWei.GetDamage(40);
        Step();
        // 40 of 100 blood lost leaves the bar at 0.6.
        Assert.Equal(0.6f, daWei.BloodImage.fillAmount, 0.001f);
        Scenes.gameController.DeathPrefab.AddComponent<Spy>();
        daWei.GetDamage(60);
        Step();
        // The last 60 kills DaWei in the same frame and spawns the death effect with isDead set.
        Assert.True(daWei == null && Dead(Spy.Made[^1]));
    }

    [Fact]
    public void DiamondGoesWithKleeAndSnowIcesItAndWater()
    {
        Level();
        // Shortens the freeze so the test sees it end within about a second.
        Scenes.gameController.IceTime = 1;
        Diamond diamond = Find<Diamond>();
        Water water = Find<Water>();
        // Snow patches placed on the diamond and on the water ice both, and both thaw between 0.95
        // and 1.05 s.
        Box<Transform>(-3, 0.6f, "Snow");
        Box<Transform>(-14, 0.6f, "Snow");
        Run(0.95f);
        Assert.True(diamond.Ice.activeSelf && water.Ice.activeSelf);
        Run(0.1f);
        Assert.False(diamond.Ice.activeSelf || water.Ice.activeSelf || diamond == null);
        Run(0.2f);
        // Once thawed, the diamond is taken within another 0.2 s.
        Assert.True(diamond == null);
    }

    [Fact]
    public void DoorDrawsAPlayerInAndTheLevelIsWon()
    {
        Level(false);
        Door door = Find<Door>();
        GameController game = Scenes.gameController;
        At(kaeya, -17.2f);
        Run(0.1f);
        // Within 0.1 s at the door, the door closes and Kaeya loses gravity and its collider so it
        // can be drawn in.
        Assert.True(door.GetComponent<Animator>().GetBool("isClosed") && Body(kaeya).gravityScale == 0 && !kaeya.GetComponent<Collider2D>().enabled);
        var box = Box<Transform>(-18, 0, "Untagged");
        Run(1.4f);
        // After 1.5 s Kaeya has shrunk to about half size but is still active and the video has
        // not started.
        Assert.Equal(0.5f, kaeya.transform.localScale.x, 0.03f);
        // An untagged object beside the door keeps its scale: only the player is shrunk.
        Assert.Equal(1, box.localScale.x);
        Assert.True(kaeya.gameObject.activeSelf && !game.videoPlayer.isPlaying);
        Run(1.6f);
        Assert.Equal(X(door), X(kaeya), 0.2f);
        // By 3.1 s Kaeya has reached the door's x, been switched off, and the victory audio and
        // video play.
        Assert.True(!kaeya.gameObject.activeSelf && game.victoryAudio.isPlaying && game.videoPlayer.isPlaying);
        Run(0.5f);
        // The victory canvas fades in: about 0.55 after 0.5 s and fully shown 0.5 s later.
        Assert.Equal(0.55f, game.victoryCanvasGroup.alpha, 0.06f);
        Run(0.5f);
        Assert.Equal(1, game.victoryCanvasGroup.alpha);
    }

    [Fact]
    public void JeanPowerLiftsHurtsAndRaisesFireChickens()
    {
        Level();
        klee.isMoving = kaeya.isMoving = false;
        At(klee, 7.75f);
        At(kaeya, 8.3f);
        // Both players stand next to the trigger box, whose FireChicken uses the scene's ground
        // layer.
        FireChicken chicken = Box<FireChicken>(6.9f, 0, "FireChicken", c => c.groundLayer = Scenes.Ground);
        Run(0.1f);
        // In 0.1 s each player loses 3 blood (100 to 97) and is launched upward at 10.
        Assert.Equal(new[] { 97f, 97, 10, 10 }, new[] { Blood(klee), Blood(kaeya), Body(klee).velocity.y, Body(kaeya).velocity.y });
        Assert.True(Y(klee) > 0.3f && Y(kaeya) > 0.3f);
        Run(0.4f);
        // The chicken in the power zone starts rising and passes y 0.5 by 0.5 s.
        Assert.True(chicken.isUping && Y(chicken) > 0.5f);
    }

    [Fact]
    public void JeanSwitchOnAndSnowPlatformWorkTheSwitch()
    {
        Level(false, false);
        Switch s = Find<Switch>();
        float y0 = Y(s);
        // Tagged so the SwitchOn box can recognise it.
        s.tag = "Switch";
        // A SwitchOn trigger already in the on state, wired to the scene's switch.
        Box<SwitchOn>(-10, 0.9f, "Untagged", on => (on.m_switch, on.SwitchState) = (s, true));
        // A SnowPlatform wired to the same switch, with its own inactive Ice object.
        var platform = Box<SnowPlatform>(-12, 3, "Untagged", p => { (p.m_switch, p.Ice) = (s, new GameObject("Ice")); p.Ice.SetActive(false); });
        s.Jean.position = s.transform.position;
        Run(0.7f);
        // With the trigger on, the switch rises by about 0.5 in 0.7 s and its platform moves down
        // from 3.
        Assert.True(Y(s) - y0 is > .49f and < .55f && s.isSwitchOn && Y(s.platform) < 3);

        Box<Transform>(-12, 3, "Snow");
        Run(0.1f);
        s.Jean.position = s.transform.position;
        float py = Y(s.platform), sy = Y(s);
        Run(4.8f);
        // Snow on the platform ices it: the switch's speed is 0 and neither part moves for 4.8 s.
        Assert.True(platform.Ice.activeSelf && s.movingSpeed == 0 && Y(s.platform) == py && Y(s) == sy);
        Run(0.2f);
        // By 5.0 s the ice is gone, speed is back to 1 and the parts move again.
        Assert.True(!platform.Ice.activeSelf && s.movingSpeed == 1 && Y(s.platform) < py && Y(s) > sy);
    }

    [Fact]
    public void DiamondStateSaysWhichPlayerTakesIt()
    {
        Level();
        klee.isMoving = kaeya.isMoving = false;
        var d = new Diamond[6];
        for (int i = 0; i < 6; i++)
            (d[i] = Object.Instantiate(Find<Diamond>(), new(i < 3 ? 2 : 5, 0, 0), Quaternion.identity)).DiamondState = i % 3;
        At(klee, 2);
        At(kaeya, 5);
        Run(0.1f);
        // State 1 is taken by Klee, state 2 by Kaeya, and state 0 by neither within 0.1 s.
        Assert.Equal(new[] { true, false, true, true, true, false }, System.Array.ConvertAll(d, x => x != null));
    }

    [Fact]
    public void ItemStylesSpareTheirPlayerAndEveryItemGoes()
    {
        Level();
        klee.isMoving = kaeya.isMoving = false;
        for (int style = 0; style < 3; style++)
        {
            float b1 = Blood(klee), b2 = Blood(kaeya);
            // One item on each player and one at (0, -0.35), away from both.
            DaWeiItem[] items = { Drop(style, Above(klee)), Drop(style, Above(kaeya)), Drop(style, new(0, -0.35f, 0)) };
            Run(0.1f);
            // Style 1 spares Klee, style 2 spares Kaeya, style 0 takes 10 from both.
            Assert.Equal(new[] { style == 1 ? b1 : b1 - 10, style == 2 ? b2 : b2 - 10 }, new[] { Blood(klee), Blood(kaeya) });
            // An item that spares a player plays no death effect on them, yet every item hides its
            // sprite and is destroyed within 1.05 s.
            Assert.Equal(new[] { style != 1, style != 2 }, new[] { items[0].deathEffect.isPlaying, items[1].deathEffect.isPlaying });
            Assert.All(items, i => Assert.False(i.GetComponent<SpriteRenderer>().enabled));
            Run(0.95f);
            Assert.All(items, i => Assert.True(i == null));
        }
    }

    [Fact]
    public void WaterSparesOnlyPlayersWhoCanSwim()
    {
        Level();
        Water water = Find<Water>();
        (water.canPlayer1Swim, water.canPlayer2Swim) = (true, false);
        At(klee, -12.6f);
        At(kaeya, -15.6f);
        kaeya.moveX = 1;
        Run(0.15f);
        // Klee, who may swim, walks past x -13 alive; Kaeya walks into the water and dies within
        // 0.15 s.
        Assert.True(X(klee) < -13 && kaeya.DeathImage.activeSelf && !kaeya.GetComponent<Collider2D>().enabled);
        Assert.True(!klee.DeathImage.activeSelf && klee.GetComponent<Collider2D>().enabled);
        float died = X(kaeya.DeathImage.transform);
        Run(1);
        // The death image stays where Kaeya died.
        Assert.Equal(died, X(kaeya.DeathImage.transform));
    }

    [Fact]
    public void BirthDaWeiSpawnsThreeTimesAsOftenForTenSeconds()
    {
        Level(false, false);
        BirthDawei birth = Find<BirthDawei>();
        birth.BirthTime = 1.2f;
        birth.DaWeiPrefab.AddComponent<Spy>();
        // Copies are counted but do not act, so they cannot affect spawning.
        birth.DaWeiPrefab.GetComponent<DaWei>().enabled = false;
        Run(9.9f);
        // 24 copies in 9.9 s is one about every 0.4 s, a third of the 1.2 s BirthTime.
        Assert.Equal(24, Spy.Made.Count);
        Run(2.1f);
        // After ten seconds the 1.2 s interval applies again: only 2 more by 12 s.
        Assert.Equal(26, Spy.Made.Count);
    }

    [Fact]
    public void SwitchGoesDownUnderAPlayerAndBackUpWhenLeft()
    {
        Level(true, false);
        Switch s = Find<Switch>();
        float y0 = Y(s);
        klee.isMoving = false;
        At(klee, -10);
        Run(2.2f);
        // After 2.2 s with Klee on it, the switch sits 0.18 to 0.2 lower and the platform has come
        // down from 3 to about 1.
        Assert.InRange(Y(s), y0 - 0.2f, y0 - 0.18f);
        Assert.InRange(Y(s.platform), 0.98f, 1);
        Assert.True(s.isSwitchOn);
        (klee.moveX, klee.isMoving) = (1, true);
        Run(2.2f);
        // 2.2 s after Klee walks off, both are back at their starting heights.
        Assert.InRange(Y(s), y0, y0 + 0.02f);
        Assert.InRange(Y(s.platform), 3, 3.02f);
        Assert.False(s.isSwitchOn);
    }

    [Fact]
    public void KaeyaJumpsOnlyWithGroundWithinDownRayDistance()
    {
        Level();
        At(kaeya, -2, 0.3f);
        SetKey(KeyCode.UpArrow, true);
        Step();
        // At height 0.3 the ground lies beyond the default downRayDistance, so the key press does
        // not jump or play audio.
        Assert.False(Body(kaeya).velocity.y > 0 || kaeya.audioSource.isPlaying);
        kaeya.downRayDistance = 1;
        SetKey(KeyCode.UpArrow, false);
        // The key is set up and down again before the next step.
        SetKey(KeyCode.UpArrow, true);
        Step();
        Assert.True(Body(kaeya).velocity.y > 9 && kaeya.audioSource.isPlaying);
    }
}
