/*
 * Drives scenes of skiing characters and zombies through the test host. Each test loads a scene,
 * places prefabs or bare components and advances time, then checks velocities, tilts, sprites,
 * object counts and destruction. Scene objects are read by reflection from the host's private
 * object list, and character fields are found by name suffix, so a single helper works across
 * unrelated character classes. Ski loads the skiing scene with its spawner switched off and forces
 * timeScale back to 1, so each placed object is the only one of its kind. Expected timings are
 * windows of steps: an effect must hold at one time and be gone a few steps later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ZombieTests : EngineTest
{
    // The scene's objects: the stand-in has no FindObjectsOfType.
    static List<GameObject> All() => new((List<GameObject>)typeof(Host).GetField("objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    /// <summary>
    /// Keeps only the objects that carry a T, in the host's list order.
    /// </summary>
    static List<T> All<T>() => All().Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
    static int Count(string start) => All().Count(g => g.name.StartsWith(start));
    /// <summary>
    /// Rotation about z in degrees, taken from the right axis, within -180 to 180.
    /// </summary>
    static float Z(Component c) => Mathf.Atan2(c.transform.right.y, c.transform.right.x) * Mathf.Rad2Deg;
    static float Vx(Component c) => c.GetComponent<Rigidbody2D>().velocity.x;
    /// <summary>
    /// Returns the first public field whose name ends with the suffix. This lets one lookup read
    /// the head, sprites, ice and blood fields across character classes whose full field names
    /// differ.
    /// </summary>
    static object F(Component c, string end) => c.GetType().GetFields().First(f => f.Name.EndsWith(end)).GetValue(c);
    /// <summary>
    /// Index of the head's current sprite in its sprite array, or -1 if that sprite is not in the
    /// array.
    /// </summary>
    static int Face(Component c) => Array.IndexOf((Sprite[])F(c, "HeadSprites"), ((SpriteRenderer)F(c, "Head")).sprite);
    static bool Ice(Component c) => ((GameObject)F(c, "Ice")).activeSelf;
    static bool Runs(Component c) => c.GetComponent<Animator>().GetBool("isRun");
    static bool Shown(Component c) => c.GetComponent<SpriteRenderer>().enabled;
    /// <summary>
    /// The angle of a line that falls 0.15 per unit of x, about -8.5 degrees, which the tests
    /// expect running objects to lean at.
    /// </summary>
    static readonly float Slope = Mathf.Atan2(-.15f, 1) * Mathf.Rad2Deg;
    /// <summary>
    /// One frame runs with the spawner disabled. After it, timeScale is forced to 1 so Run
    /// durations map one-to-one onto game time.
    /// </summary>
    static BirthObjects Ski() { Load(2); var b = Find<BirthObjects>(); b.enabled = false; Host.Step(); Time.timeScale = 1; return b; }
    /// <summary>
    /// Loads scene 1 only to take the prefab, so it must be called before Ski loads scene 2.
    /// </summary>
    static GameObject DaWeiPrefab() { Load(1); return Find<BirthDawei>().DaWeiPrefab; }
    static GameObject Snow(List<GameObject> p) => p[4].GetComponent<Player_Kaeya>().SnowFlakePrefab;
    static List<GameObject> Characters(BirthObjects b) => All().Where(g => b.CharacterPrefabs.Any(p => g.name == p.name + "(Clone)")).ToList();
    static T Put<T>(GameObject p, Vector3 at, Action<T> set = null) where T : Component
    {
        T t = null;
        Host.Build(() => { t = UnityEngine.Object.Instantiate(p, at, Quaternion.identity).GetComponent<T>(); set?.Invoke(t); });
        return t;
    }
    /// <summary>
    /// Sets the object 'up' units above the ground height at x.
    /// </summary>
    static T Make<T>(GameObject p, float x, float up = .5f, Action<T> set = null) where T : Component => Put(p, new Vector3(x, Scenes.GroundY(x) + up), set);
    static ZombieMovement Zombie(float x, float up = .5f, Action<ZombieMovement> set = null) => Make(Find<BirthObjects>().ZombiePrefabs[0], x, up, set);
    static T New<T>(float x, float y, Action<T> set = null, float box = 0, bool prefab = false) where T : Component
    {
        T t = null;
        Host.Build(() =>
        {
            var g = new GameObject(typeof(T).Name);
            (t = g.AddComponent<T>()).transform.position = new Vector3(x, y);
            // A positive box adds a square collider and a Rigidbody2D with gravity off, so the
            // object holds its place unless something moves it.
            if (box > 0) (g.AddComponent<BoxCollider2D>().size, g.AddComponent<Rigidbody2D>().gravityScale) = (new Vector2(box, box), 0);
            set?.Invoke(t);
            // Registering the object as a prefab lets spawners under test instantiate it.
            if (prefab) Host.Prefab(g);
        });
        return t;
    }

    [Fact]
    public void CharactersSkiLeaningTurnAtWallsKafukaSpins()
    {
        var p = Ski().CharacterPrefabs;
        // A wall on the ground layer at x = -20, which the two nearby characters run into.
        New<BoxCollider2D>(-20, 2, w => (w.gameObject.layer, w.size) = (Scenes.GroundLayer, new Vector2(1, 4)));
        var kafuka = Make<Kafuka>(p[7], 140, .5f, k => (k.MovingTime, k.RotationTime) = (1, .5f));
        var skiers = new Component[] { Make<Lisa>(p[0], 100), Make<Player_Klee>(p[3], 120), kafuka };
        var diluc = Make<Diluc>(p[1], -17);
        var jean = Make<Jean>(p[2], -24, .5f, j => j.moveX = 1);
        Host.Run(.2f);
        // Characters far from the wall ski left at speed 5, lean at Slope and show head sprite 2.
        foreach (var c in skiers) { Assert.Equal(-5, Vx(c), 0); Assert.Equal(Slope, Z(c), 1); Assert.Equal(2, Face(c)); }
        // Diluc at -17 heads left towards the wall, while Jean at -24 is made to head right
        // towards it. Head sprite 1 goes with rightward motion and 2 with leftward.
        Assert.Equal((-5, 2, 5, 1), (Vx(diluc), Face(diluc), Vx(jean), Face(jean)));
        Host.Run(.6f);
        // After 0.8 s each has covered the 3 or 4 units to the wall and reversed direction and
        // head sprite.
        Assert.Equal((5, 1, -5, 2), (Vx(diluc), Face(diluc), Vx(jean), Face(jean)));
        Host.Run(.4f);
        float z = Z(kafuka);
        Host.Step(.02f);
        // Taken modulo 360 so a wrap past ±180 still gives the 10 degrees turned in one 0.02 s
        // step.
        Assert.Equal(10, (Z(kafuka) - z + 360) % 360, 2);
        Host.Run(1.1f);
        // Once the spin time ends, Kafuka returns to the slope lean.
        Assert.Equal(Slope, Z(kafuka), 1);
    }

    [Fact]
    public void SnowFreezesCharactersFor3s()
    {
        var daWei = DaWeiPrefab();
        var p = Ski().CharacterPrefabs;
        var all = new Component[] { Make<Lisa>(p[0], 100), Make<Diluc>(p[1], 110), Make<Jean>(p[2], 120), Make<Kafuka>(p[7], 130), Make<Qingque>(p[6], 140), Make<DaWei>(daWei, 150), Make<Player_Klee>(p[3], 160) };
        var chicken = Make<FireChicken>(p[1].GetComponent<Diluc>().fireChickenPrefab, -30, .2f);
        foreach (var c in all.Append(chicken)) Put<SnowFlake>(Snow(p), c.transform.position);
        Host.Run(.1f);
        float x = chicken.transform.position.x, z = Z(all[3]);
        Host.Run(2.7f);
        // At 2.8 s the chicken has not moved and Kafuka has not turned, so movement and rotation
        // are frozen as well as shown by the ice.
        Assert.True(Ice(chicken) && chicken.transform.position.x == x && Z(all[3]) == z);
        Assert.All(all, c => Assert.True(Ice(c) && Face(c) == 0 && !Runs(c), c.name));
        Host.Run(.3f);
        // By 3.1 s the ice is gone and the chicken is moving again.
        Assert.False(Ice(chicken) || chicken.transform.position.x == x);
        Assert.All(all, c => Assert.True(Runs(c) && !Ice(c), c.name));
    }

    [Fact]
    public void ZombiesRunLeaningSplitNearPlayer()
    {
        Ski();
        var far = Zombie(100, 1);
        var near = Zombie(-7, 1);
        Host.Run(.2f);
        // The far zombie runs right at speed 5, leaning at Slope.
        Assert.Equal(5, Vx(far), 1);
        Assert.Equal(Slope, Z(far), 1);
        Host.Run(.2f);
        Assert.True(Shown(far) && !Shown(near));
        // The zombie near the player hides its sprite and splits into 6 pieces on layer 2. Each
        // piece has physics and a sprite cut from a real texture.
        Assert.Equal(6, All().Count(g => g.name.StartsWith("Piece_") && g.layer == 2 && g.GetComponent<Rigidbody2D>() && g.GetComponent<PolygonCollider2D>() && g.GetComponent<SpriteRenderer>().sprite.texture));
        Assert.Equal(1, Count("Zombie Explosion"));
        Host.Run(9.7f, .1f);
        Assert.Equal(6, Count("Piece_"));
        Host.Run(.3f);
        // The pieces still exist at about 10.1 s and are gone 0.3 s later.
        Assert.Equal(0, Count("Piece_"));
    }

    [Fact]
    public void BirthObjectsSpawnsZombiesBedMowerCharacters()
    {
        Load(2);
        var b = Find<BirthObjects>();
        var giant = Put<ZombieMovement>(b.ZombiePrefabs[0], Vector3.zero, z => Host.Prefab(z.gameObject));
        (giant.isGiant, b.birthGiantZombies, b.GiantZombiePrefab, b.GiantZombieBirthPoints) = (true, true, new() { giant.gameObject }, b.ZombieBirthPoints);
        Host.Step();
        Time.timeScale = 1;
        // The spawned bed is the second BedCar in the scene list.
        Assert.Equal(b.BedBirthPoint.position, All<BedCar>()[1].transform.position);
        Assert.Equal(b.LawnMowerBirthPoint.position, All<LawnMower>().Single().transform.position);
        Assert.Equal(b.CharacterBirthPoints.Select(t => t.position), Characters(b).Select(g => g.transform.position));
        var born = new List<(bool, double)>();
        for (int f = 2; f <= 63; f++)
        {
            var old = All<ZombieMovement>();
            Host.Step();
            foreach (var z in All<ZombieMovement>().Except(old))
            {
                Assert.Contains(z.transform.position, b.ZombieBirthPoints.Select(t => t.position));
                // f / 60 turns the frame count into seconds, taking each default step as 1/60 s.
                born.Add((z.isGiant, Math.Round(f / 60.0, 1)));
            }
        }
        // Two normal zombies appear, at about 0.5 s and 1 s, and one giant at about 1 s.
        Assert.Equal(new[] { (false, .5), (false, 1), (true, 1) }, born.OrderBy(n => n));
    }

    [Fact]
    public void FlyingZombiesFallFromAbovePlayerToGround()
    {
        Ski();
        var prefabs = new[] { "A", "B" }.Select(n => New<Flying_Zombie>(0, 0, z => z.name = n, 1, true).gameObject).ToArray();
        var player = New<SpriteRenderer>(-20, 1).transform;
        New<Flying_Zombies>(0, 0, f => (f.ZombiePrefabs, f.player, f.isStart) = (prefabs, player, true));
        Host.Step();
        var first = All<Flying_Zombie>().Single();
        Host.Run(1.1f);
        // The first flying zombie falls from 11 at its own speed, which puts its start 10 above
        // the player's y of 1.
        Assert.Equal(11 - first.speed * 1.1f, first.transform.position.y, 1);
        // By now three have appeared, each with a speed from 5 up to 10 and an x between -25 and
        // -10 near the player at -20, copied from either prefab.
        Assert.Equal(3, All<Flying_Zombie>().Count(z => z.speed is >= 5 and < 10 && z.transform.position.x is >= -25 and <= -10 && z.name is "A(Clone)" or "B(Clone)"));
        Host.Run(1.2f);
        // By 2.3 s the first one has reached the ground and been destroyed.
        Assert.True(first == null);
    }

    [Fact]
    public void DeathAllRemovesNonGroundAndDestroyAfterIn2s()
    {
        var b = Ski();
        // A 4-unit trigger box centred on x = -30.
        New<DeathAll>(-30, 0, d => d.GetComponent<BoxCollider2D>().isTrigger = true, 4);
        var after = New<DestoryAfter5f>(0, 5);
        var zombie = Zombie(-30);
        var bed = Make<BedCar>(b.BedPrefab, -20);
        Host.Step(.02f);
        Assert.True(zombie != null);
        Host.Step(.02f);
        // The zombie inside the trigger survives the first physics step and is gone after the
        // second. The bed and the terrain are still there.
        Assert.True(zombie == null && bed && Find<ZippyTerrain2D>());
        Host.Run(1.85f);
        Assert.True(after != null);
        Host.Run(.2f);
        // The object's destruction delay lies between 1.89 and 2.09 s.
        Assert.True(after == null);
    }

    [Fact]
    public void BulletControllerFiresWideningPairsThatKill()
    {
        Ski();
        var bullet = New<Bullet>(0, 0, t => t.GetComponent<BoxCollider2D>().isTrigger = true, .2f, true);
        var gun = New<BulletController>(-30, .5f, c => (c.BulletPrefab, c.spawnInterval) = (bullet.gameObject, .5f));
        var zombie = Zombie(-26);
        Func<IEnumerable<double>> angles = () => All<Bullet>().Select(t => Math.Round(Z(t))).OrderBy(a => a);
        Host.Step();
        // The first volley is a pair, both at 0 degrees.
        Assert.Equal(new[] { 0.0, 0 }, angles());
        float turned = Z(gun);
        Host.Run(.25f);
        // The gun turns 90 degrees in 0.25 s.
        Assert.Equal(90, Z(gun) - turned, 1);
        Host.Run(.2f);
        Assert.False(Shown(zombie));
        // Both bullets are spent on the zombie, which hides its sprite.
        Assert.Empty(angles());
        Host.Run(.1f);
        // The next volley, at 0.5 s, spreads the pair to ±10 degrees. The one after adds ±20, so
        // each volley widens by 10 degrees.
        Assert.Equal(new[] { -10.0, 10 }, angles());
        var b = All<Bullet>()[0].transform;
        var start = b.position;
        Host.Run(.5f);
        Assert.Equal(new[] { -20.0, -10, 10, 20 }, angles());
        // A bullet covers 10 units in 0.5 s, straight along its own right axis.
        Assert.Equal(10, (b.position - start).magnitude, 1);
        Assert.True(Vector3.Distance((b.position - start).normalized, b.right) < .01f);
    }

    [Fact]
    public void PlayerContactCostsFiveOrHundredOnLawnMower()
    {
        foreach (bool mower in new[] { false, true })
        {
            // Each pass starts from a clean host so that the two setups do not share objects.
            Host.Reset();
            var b = Ski();
            Host.Run(.3f);
            Scenes.monster.GetComponent<BoxCollider2D>().enabled = false; // one contact a step
            if (mower) Make<LawnMower>(b.LawnMowerPrefab, -1.5f);
            Host.Step();
            // A giant that cannot move, held against the player so contact repeats each step.
            var z = Zombie(-.95f, .5f, q => (q.isGiant, q.speed) = (true, 0));
            // Without the mower the giant survives 0.4 s of contact and dies on the next step.
            // Beside the mower it dies on the step after the first.
            Host.Run(mower ? .02f : .4f, .02f);
            Assert.True(z != null);
            Host.Step(.02f);
            Assert.True(z == null);
        }
    }

    [Fact]
    public void GetDeathSplitsNormalRemovesGiant()
    {
        Ski();
        var atlas = new Texture2D(16, 8);
        atlas.SetPixels(Enumerable.Repeat(Color.red, 128).ToArray());
        // The atlas is solid red, and the sprite covers only its right half.
        var normal = Zombie(100, .5f, z => z.GetComponent<SpriteRenderer>().sprite = Sprite.Create(atlas, new Rect(8, 0, 8, 8), new Vector2(.5f, .5f)));
        var giant = Zombie(120, .5f, z => z.isGiant = true);
        Host.Step();
        normal.GetDeath();
        giant.GetDeath();
        Host.Step();
        // The normal zombie stays but hides its sprite, while the giant is destroyed.
        Assert.True(normal && !Shown(normal) && giant == null);
        Assert.Equal((6, 2), (Count("Piece_"), Count("Zombie Explosion")));
        // Every piece takes its pixels from the original sprite's atlas, so each piece's first
        // pixel is red.
        Assert.All(All().Where(g => g.name.StartsWith("Piece_")), g => Assert.Equal(Color.red, g.GetComponent<SpriteRenderer>().sprite.texture.GetPixels(0, 0, 1, 1)[0]));
    }

    [Fact]
    public void BirthObjectsMakesOnceAgainAfterReenable()
    {
        Load(2);
        var b = Find<BirthObjects>();
        Host.Step();
        b.enabled = false;
        b.enabled = true;
        Host.Run(.5f);
        // After one disable and enable the scene holds 3 beds, 2 lawn mowers and 4 spawned
        // characters.
        Assert.Equal((3, 2, 4), (All<BedCar>().Count, All<LawnMower>().Count, Characters(b).Count));
    }

    [Fact]
    public void SnowDamageShowsInBloodBarsAndKills()
    {
        var daWei = DaWeiPrefab();
        var p = Ski().CharacterPrefabs;
        var all = new Component[] { Make<Lisa>(p[0], 100), Make<DaWei>(daWei, 120), Make<Kafuka>(p[7], 140), Make<Qingque>(p[6], 160), Make<Diluc>(p[1], 180) };
        for (int hit = 1; hit <= 10; hit++)
        {
            foreach (var c in all) Put<SnowFlake>(Snow(p), c.transform.position);
            ((Diluc)all[4]).GetDamage(10);
            Host.Run(.1f);
            // Each round lowers every blood bar by a tenth. The tenth round is not checked,
            // because it destroys the characters.
            if (hit < 10) Assert.All(all, c => Assert.Equal(1 - hit / 10f, ((UnityEngine.UI.Image)F(c, "BloodImage")).fillAmount, 3));
        }
        Assert.All(all, c => Assert.True(c == null));
        // Each of the five characters leaves one death effect.
        Assert.Equal(5, Count("Death(Clone)"));
    }
}
