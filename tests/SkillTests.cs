/*
 * Tests each character's skill and the projectiles involved on the ski level with spawning, the
 * monster and time pauses out of the way, so ground is flat for the test objects. Characters are
 * made from BirthObjects' prefabs and marked captured as a bed car would leave them; Watch adds
 * Seen to a projectile or effect prefab so every copy is recorded, and Made or First pick copies
 * out by their clone name. Tests then step time and check the shots' speed, timing, number and
 * effect on zombies, ground and walls.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SkillTests : EngineTest
{
    // On a prefab, records each copy made of it.
    class Seen : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is emptied in the constructor before each test.
        /// </summary>
        public static readonly List<GameObject> All = new();
        void Awake() => All.Add(gameObject);
    }

    readonly BirthObjects birth;

    // The ski level, no spawning, no player; its ground is flat for x < 10.
    public SkillTests()
    {
        Seen.All.Clear();
        Load(2);
        birth = Find<BirthObjects>();
        // Switching BirthObjects off stops spawning while its prefab references stay readable.
        birth.gameObject.SetActive(false);
        Find<SnowMonster>().gameObject.SetActive(false);
        Host.Step();
        // The level pauses with timeScale 0 on its first frame; the tests need time to run.
        Time.timeScale = 1;
    }

    // Captured as a bed car leaves a character: standing, IsCaptured.
    T Captured<T>(int i, float x)
    {
        // Dynamic binding sets isMoving and IsCaptured by name, so it works for every character
        // class that has those members; a missing one throws when the line runs.
        dynamic c = Make(birth.CharacterPrefabs[i], x).GetComponent<T>();
        c.isMoving = false;
        c.IsCaptured = true;
        return c;
    }

    GameObject Zombie(float x) => Make(birth.ZombiePrefabs[0], x);

    static GameObject Make(GameObject prefab, float x, float y = 0.5f) => Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);

    /// <summary>
    /// A zombie counts as dead once its sprite is hidden.
    /// </summary>
    static bool Dead(GameObject zombie) => !zombie.GetComponent<SpriteRenderer>().enabled;

    /// <summary>
    /// Accepts a component or a GameObject prefab; Seen goes on the prefab itself so every later
    /// copy records itself on Awake.
    /// </summary>
    static GameObject Watch(Object prefab) => ((prefab as Component)?.gameObject ?? (GameObject)prefab).AddComponent<Seen>().gameObject;

    /// <summary>
    /// Unity names a copy of a prefab with "(Clone)" added, which is how copies of this prefab are
    /// told apart from other recorded objects.
    /// </summary>
    static List<GameObject> Made(GameObject prefab) => Seen.All.FindAll(g => g.name == prefab.name + "(Clone)");

    static GameObject First(GameObject prefab)
    {
        // Waits at most 60 frames for the first copy; indexing throws if none appeared.
        for (int i = 0; i < 60 && Made(prefab).Count == 0; i++) Host.Step();
        return Made(prefab)[0];
    }

    /// <summary>
    /// Passes only when the two points are closer than d, 0.001 by default.
    /// </summary>
    static void Near(Vector3 a, Vector3 b, float d = 1e-3f) => Assert.True(Vector3.Distance(a, b) < d);

    T Of<T>(int i) => birth.CharacterPrefabs[i].GetComponent<T>();

    // A captured launcher's first shot, a second in, with a voice.
    static Rigidbody2D Launch(GameObject prefab, AudioSource voice, AudioClip[] clips)
    {
        // The first launch comes after 0.95 s, within the next 60 frames.
        Host.Run(0.95f);
        Assert.Empty(Made(prefab));
        Rigidbody2D body = First(prefab).GetComponent<Rigidbody2D>();
        Assert.True(voice.isPlaying);
        // The launch voice is one of clips 0, 1 or 2.
        Assert.Contains(voice.clip, clips[0..3]);
        Assert.InRange(body.velocity.x, 23, 25);
        return body;
    }

    [Fact]
    public void LisaCapturedThrowsThunderBallsThatKillZombies()
    {
        Lisa lisa = Captured<Lisa>(0, -30);
        GameObject ball = Watch(lisa.thunderBallPrefab);
        GameObject effect = Watch(ball.GetComponent<ThunderBall>().deathEffect);
        GameObject zombie = Zombie(-26);
        Host.Step();
        ThunderBall first = Made(ball)[0].GetComponent<ThunderBall>();
        // Lisa's first ball appears on the first step, moving at ten times her thunderBallSpeed.
        Assert.Equal(lisa.thunderBallSpeed * 10, first.speed);
        Host.Run(0.8f);
        Assert.True(Dead(zombie));
        Assert.True(first == null);
        // Within 0.8 s the ball has reached the zombie 4 units away, killed it and been destroyed,
        // and its death effect plays.
        Assert.True(Made(effect)[0].GetComponent<ParticleSystem>().isPlaying);
        Host.Run(1.3f);
        // By 2.1 s three balls have been thrown, the first at the start.
        Assert.Equal(3, Made(ball).Count);
    }

    [Fact]
    public void DilucThrowsFireChickensThatTurnAtWalls()
    {
        Diluc diluc = Captured<Diluc>(1, -30);
        GameObject chicken = Watch(diluc.fireChickenPrefab);
        // A 4 by 4 box on the ground layer, 12 units right of Diluc, stands as a wall.
        GameObject wall = new GameObject("Wall") { layer = Scenes.GroundLayer };
        wall.transform.position = new Vector3(-18, 1, 0);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
        Host.Step();
        FireChicken first = Made(chicken)[0].GetComponent<FireChicken>();
        float moveX = first.moveX;
        Assert.InRange(moveX, 2, 5);
        // The chicken moves at ten times its moveX, which is between 2 and 5.
        Assert.Equal(new Vector2(moveX * 10, 0), first.GetComponent<Rigidbody2D>().velocity);
        Host.Run(0.9f);
        // Within 0.9 s the chicken has reached the wall and reversed its moveX.
        Assert.Equal(-moveX, first.moveX);
        Host.Run(0.2f);
        Assert.Equal(2, Made(chicken).Count);
    }

    [Fact]
    public void KleeCapturedLaunchesBombsWithAVoice()
    {
        Player_Klee klee = Captured<Player_Klee>(3, -30);
        GameObject bomb = Watch(klee.objectToLaunch);
        GameObject zombie = Zombie(-20);
        Rigidbody2D body = Launch(bomb, klee.audioSource, klee.audioClips);
        Assert.Equal(2.5f, body.velocity.y);
        // The bomb starts at Klee's Bomb point and leaves at an upward speed of 2.5.
        Near(klee.Bomb.position, body.transform.position);
        Host.Run(1.05f);
        Assert.Equal(2, Made(bomb).Count);
        // By about 2 s a second bomb has been launched and the zombie 10 units away is dead.
        Assert.True(Dead(zombie));
    }

    [Fact]
    public void KaeyaCapturedLaunchesSnowFlakesThatBurstOnGround()
    {
        Player_Kaeya kaeya = Captured<Player_Kaeya>(4, -30);
        GameObject flake = Watch(kaeya.SnowFlakePrefab);
        Rigidbody2D body = Launch(flake, kaeya.audioSource, kaeya.audioClips);
        Assert.Equal(1.2f, body.velocity.y);
        // The flake starts 0.25 above Kaeya and leaves at an upward speed of 1.2.
        Near(kaeya.transform.position + Vector3.up * 0.25f, body.transform.position);
        SnowFlake snowFlake = body.GetComponent<SnowFlake>();
        Host.Run(0.8f);
        Assert.True(snowFlake != null);
        Assert.True(snowFlake.Explosion.isPlaying);
        // On landing the flake hides its sprite and plays its explosion but stays for a while.
        Assert.False(snowFlake.GetComponent<SpriteRenderer>().enabled);
        Host.Run(1);
        // The flake is destroyed within another second.
        Assert.True(snowFlake == null);
        Assert.Equal(2, Made(flake).Count);
    }

    [Fact]
    public void KafukaCapturedSpinsAndThrowsThunderBalls()
    {
        Kafuka kafuka = Captured<Kafuka>(7, -30);
        GameObject ball = Watch(kafuka.thunderBallPrefab);
        Host.Step();
        // Kafuka's ball uses thunderBallSpeed unchanged, unlike Lisa's ten times.
        Assert.Equal(kafuka.thunderBallSpeed, Made(ball)[0].GetComponent<ThunderBall>().speed);
        Vector3 right = kafuka.transform.right;
        Host.Step(0.001f); // a frame with no physics step
        // Turning 10 degrees during a 0.001 s frame shows the spin is applied per frame, not
        // scaled by time.
        Near(Quaternion.Euler(0, 0, 10) * right, kafuka.transform.right);
        Host.Run(1.05f);
        Assert.Equal(2, Made(ball).Count);
    }

    [Fact]
    public void QingqueMakesMahjongsWhoseTilesDropOneByOne()
    {
        // One Qingque is left free at x 5 and a second is captured at x -35.
        Qingque skier = Make(birth.CharacterPrefabs[6], 5).GetComponent<Qingque>(), held = Captured<Qingque>(6, -35);
        GameObject mahjong = Watch(held.thunderBallPrefab);
        Host.Step();
        Mahjong first = Made(mahjong)[0].GetComponent<Mahjong>();
        Assert.Same(held.transform, first.transform.parent);
        // The mahjong appears under the captured Qingque at a local offset of (10, 10, 0).
        Near(new Vector3(10, 10, 0), first.transform.localPosition);
        Host.Step();
        bool Dropped(int i) => first.mahjongTiles[i].gameObject.activeSelf;
        Assert.True(Dropped(0));
        // On the next step its first tile is active and falling at 25 units/s.
        Assert.Equal(new Vector2(0, -25), first.mahjongTiles[0].GetComponent<Rigidbody2D>().velocity);
        Host.Run(0.55f);
        Assert.False(Dropped(1));
        Host.Run(0.1f);
        // The second tile drops between 0.55 and 0.65 s later, and the fourth by 1.85 s.
        Assert.True(Dropped(1));
        Host.Run(1.2f);
        Assert.True(Dropped(3));
        Assert.Single(Made(mahjong));
        Host.Run(0.2f);
        // A second mahjong follows between 1.85 and 2.05 s, and no third appears until after 2.95
        // s.
        Assert.Equal(2, Made(mahjong).Count);
        Host.Run(0.9f);
        Assert.Equal(2, Made(mahjong).Count);
        Host.Run(0.1f);
        // The third mahjong hangs under the free Qingque.
        Assert.Same(skier.transform, Made(mahjong)[2].transform.parent);
    }

    [Fact]
    public void BombExplodesOnGroundOrZombieContactsTwoToFour()
    {
        GameObject prefab = Of<Player_Klee>(3).objectToLaunch;
        GameObject blast = Watch(prefab.GetComponent<Bomb>().ExplosionPrefab);
        GameObject bomb = Make(prefab, -33, 3), near = Zombie(-31), far = Zombie(-22);
        Rigidbody2D car = Make(birth.BedPrefab, -35, 0.25f).GetComponent<Rigidbody2D>();
        // Lifting the bomb 3 units and dropping it onto the point makes each call a separate new
        // contact.
        void Hit(Vector3 at)
        {
            bomb.transform.position = at + Vector3.up * 3;
            Host.Run(0.05f);
            bomb.transform.position = at;
            Host.Run(0.05f);
        }
        Vector3 ground = new Vector3(-33, 0.14f, 0);
        Hit(car.transform.position + Vector3.up * 0.38f);
        Hit(ground);
        // Landing on the bed car and the first landing on the ground make no blast.
        Assert.Empty(Made(blast));
        Assert.False(Dead(near));
        Hit(ground);
        Assert.Single(Made(blast));
        // The second ground landing explodes and kills the zombie 2 units away.
        Assert.True(Dead(near));
        Hit(near.transform.position + Vector3.up * 0.64f);
        Assert.Equal(2, Made(blast).Count);
        Assert.True(bomb != null);
        Hit(ground);
        Assert.Equal(3, Made(blast).Count);
        // Hitting a zombie also explodes, and the fourth blast destroys the bomb.
        Assert.True(bomb == null);
        Assert.False(Dead(far));
        // The zombie about 10 units away survives, and the blasts push the bed car to the left.
        Assert.True(car.velocity.x < 0);
    }

    [Fact]
    public void FireChickenDiesOnAZombieFreezesOnSnowAndRises()
    {
        GameObject prefab = Of<Diluc>(1).fireChickenPrefab;
        GameObject effect = Watch(prefab.GetComponent<FireChicken>().deathEffect);
        FireChicken Chicken(float x) => Make(prefab, x, 0.2f).GetComponent<FireChicken>();
        // One chicken 1.5 units from a zombie, one 1 unit from a snowflake, one set rising.
        FireChicken hit = Chicken(0), frozen = Chicken(-35), rising = Chicken(-20);
        Zombie(-1.5f);
        Make(Of<Player_Kaeya>(4).SnowFlakePrefab, -34, 0.15f);
        rising.isUping = true;
        Host.Run(0.5f);
        Assert.True(hit == null);
        // The chicken reaching the zombie is destroyed and spawns one death effect.
        Assert.Single(Made(effect));
        Assert.True(frozen.Ice.activeSelf);
        float x = frozen.transform.position.x;
        Rigidbody2D body = rising.GetComponent<Rigidbody2D>();
        Assert.False(body.simulated);
        Assert.Equal(0, body.gravityScale);
        // A rising chicken turns off its physics and gravity and is at about 1.2 after 0.5 s.
        Assert.Equal(1.2f, rising.transform.position.y, 1);
        Host.Run(2.4f);
        Assert.True(frozen.Ice.activeSelf);
        // The frozen chicken stays iced and still for 2.9 s.
        Assert.Equal(x, frozen.transform.position.x, 3);
        Host.Run(0.5f);
        Assert.False(frozen.Ice.activeSelf);
        // By 3.4 s it has thawed and moves right again.
        Assert.True(frozen.transform.position.x > x);
    }

    [Fact]
    public void SnowFlakeIsRemovedAfterMaxLifeTimeWithoutGround()
    {
        SnowFlake flake = Make(Of<Player_Kaeya>(4).SnowFlakePrefab, -100, 0).GetComponent<SnowFlake>();
        Host.Run(4.9f);
        Assert.True(flake != null);
        Assert.True(flake.GetComponent<SpriteRenderer>().enabled);
        Host.Run(0.15f);
        // Far from any ground, the flake stays visible for 4.9 s and is removed by 5.05 s.
        Assert.True(flake == null);
    }

    [Fact]
    public void MahjongTileKillsAZombieAndExplodesOnGround()
    {
        GameObject prefab = Of<Qingque>(6).thunderBallPrefab;
        GameObject boom = Watch(prefab.GetComponent<Mahjong>().mahjongTiles[0].GetComponent<Mahjong_siwan>().Explosion);
        GameObject zombie = Zombie(-30);
        // Each mahjong is made 2.5 above the ground and its first tile is the one followed.
        Transform Tile(float x) => Make(prefab, x, 2.5f).GetComponent<Mahjong>().mahjongTiles[0];
        Transform onZombie = Tile(-29.7f), onGround = Tile(-10);
        Transform explosion = First(boom).transform;
        Assert.True(Dead(zombie));
        Assert.Single(Made(boom));
        // The only explosion spawned sits at the ground tile's position shifted by (0, -5, -5),
        // scaled to 3, and the zombie is already dead.
        Near(onGround.position + new Vector3(0, -5, -5), explosion.position, 0.1f);
        Near(Vector3.one * 3, explosion.localScale);
        Host.Run(0.45f);
        Assert.True(onGround != null);
        Host.Run(0.1f);
        Assert.True(onGround == null);
        // The ground tile is destroyed between 0.45 and 0.55 s later, while the tile that fell on
        // the zombie remains.
        Assert.True(onZombie != null);
    }
}
