/*
 * Drives the ski level: Ski loads scene 2 with the spawner off and lifts the title pause, Go
 * starts the camera intro and runs the second after which the run has started, and helpers place
 * prefabs or the scene's bed car beside the monster. Tests then check the intro, the run, rocks,
 * restart, bed cars with captured characters, the lawn mower and the eagle, mostly by advancing
 * time and reading fields on the monster, controller and audio manager. Until steps frames of 1/60
 * s until a condition holds, failing if it takes too long.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SkiLevelTests : EngineTest
{
    static SnowMonster M => Find<SnowMonster>();
    static GameController_SkiSafari C => Find<GameController_SkiSafari>();
    static BirthObjects B => Find<BirthObjects>();

    // Ski level with BirthObjects off, after its first frame, its title's pause lifted.
    static SnowMonster Ski()
    {
        // BirthObjects is switched off after loading so no random rocks, cars or characters
        // disturb the test.
        Load(2);
        B.enabled = false;
        Host.Step();
        // The level's first frame pauses time; the test lifts that to drive the run itself.
        Assert.Equal(0, Time.timeScale);
        Time.timeScale = 1;
        return M;
    }

    /// <summary>
    /// 1.5 units ahead of and 0.5 above the monster, close enough for it to pick up what is placed
    /// there.
    /// </summary>
    static Vector3 Near(float dx = 1.5f) => M.transform.position + new Vector3(dx, 0.5f);
    static T Make<T>(GameObject prefab, Vector3 at) => Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<T>();
    /// <summary>
    /// One step after moving the scene's bed car next to the monster, it has hitched on.
    /// </summary>
    static BedCar Hitch() { BedCar car = Find<BedCar>(); car.transform.position = Near(); Host.Step(); return car; }
    /// <summary>
    /// StartFollow plays the intro; after 1 s the run has started, as the first test checks.
    /// </summary>
    static void Go() { Find<ZippyTerrain2DCameraFollow>().StartFollow(); Host.Run(1); }
    /// <summary>
    /// Returns the first public field whose name ends with the given text, so fields with different
    /// prefixes on different character classes can be read; it throws if none matches.
    /// </summary>
    static object F(object o, string end) => Array.Find(o.GetType().GetFields(), f => f.Name.EndsWith(end)).GetValue(o);

    static void Until(Func<bool> done, float max)
    {
        // Each step counts as 1/60 s; the assert fails the test once max seconds pass without the
        // condition holding.
        for (float t = 0; !done(); t += 1 / 60f)
        {
            Assert.True(t < max);
            Host.Step();
        }
    }

    [Fact]
    public void StartFollowPlaysTheIntroThenStartsTheRun()
    {
        SnowMonster m = Ski();
        var f = Find<ZippyTerrain2DCameraFollow>();
        var c = C;
        f.StartFollow();
        Assert.True(f.uiAudioSource.isPlaying);
        Host.Step();
        // In the first intro frame the camera zoom, canvas fade and camera x are all partway
        // along.
        Assert.InRange(f.camera.orthographicSize, 5.2f, 7.9f);
        Assert.InRange(f.canvasGroup.alpha, 0.1f, 0.95f);
        Assert.InRange(f.transform.position.x, 0.1f, 9.9f);
        Assert.False(m.isStart);
        Host.Run(1);
        Assert.False(f.canvasGroup.gameObject.activeSelf);
        Assert.True(m.isStart);
        // After the intro the controller leaves only rotation frozen, time runs at 1 and the menu
        // music gives way to the game music.
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, c.rigidbody2D.constraints);
        Assert.Equal(1, Time.timeScale);
        Assert.False(c.MenuAudioSource.isPlaying);
        Assert.True(c.GameAudioSource.isPlaying);
        RectTransform w = c.warningImage.rectTransform;
        Vector2 at = w.anchoredPosition;
        Host.Step();
        // The warning image moves and is scaled above 1.1 right after the start, then stops moving
        // within 2 s.
        Assert.NotEqual(at, w.anchoredPosition);
        Assert.True(w.localScale.x > 1.1f);
        Host.Run(2);
        at = w.anchoredPosition;
        Host.Step();
        Assert.Equal(at, w.anchoredPosition);
        Assert.Equal(m.transform.position.x, f.transform.position.x);
        // By then the camera sits on the monster's x and is zoomed out to about 10.
        Assert.InRange(f.camera.orthographicSize, 9.9f, 10);
    }

    [Fact]
    public void SnowMonsterSkisRightAndScoreShowsDistance()
    {
        SnowMonster m = Ski();
        float x0 = m.transform.position.x;
        Go();
        Host.Run(1.5f);
        Vector3 p = m.transform.position;
        // 2.5 s after loading, with the run started at 1 s, the monster has gone 15 to 25 units
        // right.
        Assert.InRange(p.x - x0, 15, 25);
        Assert.InRange(p.y - Scenes.GroundY(p.x), 0, 1);
        // The score text is the distance travelled, within 0.5 of it.
        Assert.InRange(int.Parse(Find<DistanceBasedScore>().scoreText.text) - (p.x - x0), -0.5f, 0.5f);
    }

    [Fact]
    public void RockEndsTheRun()
    {
        SnowMonster m = Ski();
        var c = C;
        Go();
        Rock rock = Find<Rock>();
        // Placed 3 units ahead so the monster reaches it within 0.5 s.
        Vector3 at = rock.transform.position = Near(3);
        Host.Run(0.5f);
        Assert.True(rock == null);
        Assert.Equal(at, Find<ParticleSystem>().transform.position);
        Assert.Equal(1, m.MonsterState);
        Assert.False(m.gameObject.activeSelf);
        Assert.False(c.GameAudioSource.isPlaying);
        Assert.True(c.GameOverAudioSource.isPlaying);
        // The hit destroys the rock, leaves a particle effect where it was, sets MonsterState 1,
        // hides the monster, switches to game-over audio and stops time.
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void RestartGameReloadsTheScene()
    {
        SnowMonster m = Ski();
        var c = C;
        Go();
        c.RestartGame();
        Host.Step();
        // Reloading destroys the old controller and monster; the new scene's controller is the
        // Instance and its monster waits at x 0 with the menu music playing.
        Assert.True(c == null && m == null);
        Assert.NotNull(C);
        Assert.Same(C, GameController_SkiSafari.Instance);
        Assert.False(M.isStart);
        Assert.Equal(0, M.transform.position.x);
        Assert.True(C.MenuAudioSource.isPlaying);
    }

    [Fact]
    public void BedCarNearThePlayerHitchesOnAndFollows()
    {
        SnowMonster m = Ski();
        BedCar car = Hitch();
        // Hitching snaps the car to the monster's FirstBedPosition and joins it to the monster's
        // body.
        Assert.Equal(m.FirstBedPosition.position, car.transform.position);
        Assert.True(car.ForwardJoint.enabled);
        Assert.Same(m.GetComponent<Rigidbody2D>(), car.ForwardJoint.connectedBody);
        Assert.Same(car, m.lastBedCar);
        Assert.Equal(new[] { car }, m.BedCars);
        Go();
        Host.Run(1);
        Assert.True(car.transform.position.x > 10);
        // After the run starts the car is pulled along, about 2 units behind the monster.
        Assert.Equal(-2, car.transform.position.x - m.transform.position.x, 1);
    }

    [Fact]
    public void SecondBedCarHitchesBehindTheLastCar()
    {
        SnowMonster m = Ski();
        BedCar a = Hitch(), b = Make<BedCar>(B.BedPrefab, Near());
        Host.Step();
        // A second car hitches to the last car's NextBedPosition and body, and becomes the new
        // last car.
        Assert.Equal(a.NextBedPosition.position, b.transform.position);
        Assert.True(b.ForwardJoint.enabled);
        Assert.Same(a.GetComponent<Rigidbody2D>(), b.ForwardJoint.connectedBody);
        Assert.Same(b, m.lastBedCar);
        Assert.Equal(new[] { a, b }, m.BedCars);
    }

    [Fact]
    public void EachCharacterIsCapturedOnABedCarAndFreedWhenItsJointGoes()
    {
        for (int i = 0; i < 8; i++)
        {
            // Each character needs a fresh scene with one free bed car.
            Host.Reset();
            Ski();
            BedCar car = Hitch();
            AudioManager am = C.audioManager;
            // The voice arrays are listed in the same order as CharacterPrefabs, so index i gives
            // that character's clips.
            AudioClip[] voice = new[] { am.LisaAudioClips, am.DilucAudioClips, am.JeanAudioClips, am.KleeAudioClips, am.KeayaAudioClips, am.XierAudioClips, am.QingQueAudioClips, am.KafukaAudioClips }[i];
            MonoBehaviour ch = Make<MonoBehaviour>(B.CharacterPrefabs[i], Near());
            Host.Step();
            Assert.Same(ch.gameObject, car.StandingPlayer);
            Assert.Equal(car.StandPosition.position, ch.transform.position);
            Assert.False((bool)F(ch, "isMoving"));
            Assert.True((bool)F(ch, "IsCaptured"));
            // A captured character stands at the car's StandPosition, stops moving, shows head
            // sprite 0 and says clip 0.
            Assert.Same(((Sprite[])F(ch, "HeadSprites"))[0], ((SpriteRenderer)F(ch, "Head")).sprite);
            Assert.Same(voice[0], am.CharactersAudioSource.clip);
            Assert.True(am.CharactersAudioSource.isPlaying);
            // Switching the joint off frees the character, which then says clip 1.
            car.ForwardJoint.enabled = false;
            Host.Step();
            Assert.Same(voice[1], am.CharactersAudioSource.clip);
            Assert.False((bool)F(ch, "IsCaptured"));
            am.CharactersAudioSource.Stop();
            Host.Step();
            // Once stopped, the voice is not started again by the next frame.
            Assert.False(am.CharactersAudioSource.isPlaying);
        }
    }

    [Fact]
    public void SnowMonsterUsesOnlyTheFirstFreeBedCar()
    {
        SnowMonster m = Ski();
        Xier Put() => Make<Xier>(B.CharacterPrefabs[5], Near());
        Xier x1 = Put();
        Host.Step();
        // With no bed car hitched, a character placed by the monster is not captured.
        Assert.False(x1.IsCaptured);
        BedCar a = Find<BedCar>(), b = Make<BedCar>(B.BedPrefab, Near());
        a.transform.position = Near();
        Host.Run(0.1f);
        Assert.Equal(new[] { a, b }, m.BedCars);
        Assert.Same(x1.gameObject, a.StandingPlayer);
        // The first rider goes on the first car and the second car stays empty.
        Assert.Null(b.StandingPlayer);
        Xier x2 = Put();
        Host.Run(0.1f);
        Assert.Same(x2.gameObject, b.StandingPlayer);
        Xier x3 = Put();
        Host.Run(0.1f);
        // With both cars taken, a third character stays free and the riders keep their cars.
        Assert.False(x3.IsCaptured);
        Assert.Same(x1.gameObject, a.StandingPlayer);
        Assert.Same(x2.gameObject, b.StandingPlayer);
    }

    [Fact]
    public void LawnMowerDrivesThenCarriesThePlayer()
    {
        SnowMonster m = Ski();
        // Placed 0.5 above the ground at x 14, using the scene's ground height there.
        LawnMower mower = Make<LawnMower>(B.LawnMowerPrefab, new Vector3(14, Scenes.GroundY(14) + 0.5f));
        Host.Run(1);
        Vector3 r = mower.transform.right;
        Assert.InRange(mower.transform.position.x, 15.5f, 16.5f);
        // After 1 s the mower has driven to x 15.5 to 16.5 and is tilted so its right vector rises
        // 0.15 for each unit forward, to two decimal places.
        Assert.Equal(-0.15f, r.y / r.x, 2);
        Assert.Null(m.lawnMower);
        Go();
        // The monster must reach the mower within 3 s of the run starting.
        Until(() => m.lawnMower != null, 3);
        Host.Run(0.5f);
        Assert.Same(mower.gameObject, m.lawnMower);
        Assert.Equal(2, m.MonsterState);
        Assert.True(mower.audioSource.isPlaying);
        // Once carried, MonsterState is 2, the mower's audio plays and the mower is held at the
        // monster's CaptureTransform.
        Assert.Equal(m.CaptureTransform.position, mower.transform.position);
    }

    [Fact]
    public void EagleCatchesThePlayerAndLetsGo()
    {
        SnowMonster m = Ski();
        var c = C;
        Hitch();
        c.GenerateEagle();
        Eagle e = Find<Eagle>();
        Assert.Equal(c.eagleSpawnPoint.position, e.transform.position);
        Host.Run(0.5f);
        // After 0.5 s the eagle flies 2 units above the ground and has not caught the monster yet.
        Assert.Equal(2, e.transform.position.y - Scenes.GroundY(e.transform.position.x), 2);
        Assert.Equal(0, m.MonsterState);
        // MonsterState 3 marks the monster as caught.
        Until(() => m.MonsterState == 3, 2);
        Host.Run(1);
        Assert.True(e.transform.position.x > 0);
        Assert.Equal(e.GrabTransform.position, m.transform.position);
        Assert.Equal(0, m.GetComponent<Rigidbody2D>().gravityScale);
        // While held, the monster follows the eagle's grab point with no gravity, no colliders, no
        // chain and its script off, and the eagle's trail turns yellow.
        Assert.False(m.GetComponent<CircleCollider2D>().enabled || m.GetComponent<BoxCollider2D>().enabled);
        Assert.False(m.Chain.activeSelf || m.enabled);
        Assert.Equal(Color.yellow, e.trailRenderer.colorGradient.Evaluate(0));
        Host.Run(4.2f);
        // About 5.2 s after the catch, the monster is dropped: gravity 5, colliders, chain and
        // script are back, and all bed cars are gone.
        Assert.Equal(0, m.MonsterState);
        Assert.Equal(5, m.GetComponent<Rigidbody2D>().gravityScale);
        Assert.True(m.GetComponent<CircleCollider2D>().enabled && m.GetComponent<BoxCollider2D>().enabled);
        Assert.True(m.Chain.activeSelf && m.enabled);
        Assert.Empty(m.BedCars);
        Assert.Null(m.lastBedCar);
    }

    [Fact]
    public void EagleLetsGoAfterFiveSecondsAndCatchesAgainTwoSecondsLater()
    {
        SnowMonster m = Ski();
        C.GenerateEagle();
        Eagle e = Find<Eagle>();
        e.transform.position = Near(0);
        // Placed on the monster, the eagle catches it in one step.
        Host.Step();
        Assert.Equal(3, m.MonsterState);
        Host.Run(4.9f);
        Assert.Equal(3, m.MonsterState);
        Host.Run(0.2f);
        // The hold ends between 4.9 and 5.1 s after the catch.
        Assert.Equal(0, m.MonsterState);
        // Player held under the eagle: free for 1.8 s, caught again by 2.2 s.
        for (int i = 0; i < 132; i++)
        {
            Assert.True(i >= 108 || m.MonsterState == 0);
            // The monster is pinned to the grab point every frame, so only the eagle's wait after
            // letting go keeps it from catching again; 108 frames is 1.8 s and 132 frames is 2.2
            // s.
            m.transform.position = e.GrabTransform.position;
            Host.Step();
        }
        Assert.Equal(3, m.MonsterState);
    }

    [Fact]
    public void VoicesPlayEachCharactersClipOnTheSharedSource()
    {
        Load(2);
        AudioManager am = Find<AudioManager>();
        AudioSource s = am.CharactersAudioSource;
        var voices = new (Action<int>, AudioClip[])[]
        {
            (am.PlayLisaAudio, am.LisaAudioClips), (am.PlayDilucAudio, am.DilucAudioClips), (am.PlayJeanAudio, am.JeanAudioClips),
            (am.PlayKleeAudio, am.KleeAudioClips), (am.PlayKeayaAudio, am.KeayaAudioClips), (am.PlayXierAudio, am.XierAudioClips),
            (am.PlayQingQueAudio, am.QingQueAudioClips), (am.PlayKafukaAudio, am.KafukaAudioClips),
        };
        foreach (var (play, clips) in voices)
        {
            for (int i = 0; i < 2; i++)
            {
                // Stopping first means isPlaying proves that this call started the clip.
                s.Stop();
                // Each Play method puts the clip at the given index on the one shared source and
                // plays it.
                play(i);
                Assert.Same(clips[i], s.clip);
                Assert.True(s.isPlaying);
            }
        }
    }
}
