// The game's three scenes, built in code as plainly as they can be: the objects that the scripts are
// wired to, their public fields set as a scene sets them, and the prefabs that they instantiate. Art is
// blank placeholders. Scene numbers are MenuController's: 0 menu, 1 level one, 2 ski level.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    public const int GroundLayer = 8;
    public static readonly LayerMask Ground = 1 << GroundLayer;
    public static Player_Klee klee;
    public static Player_Kaeya kaeya;
    public static GameController gameController;
    public static SnowMonster monster;
    public static TextMeshProUGUI score;

    public static void Register()
    {
        Host.AddScene("Menu", Menu);
        Host.AddScene("Level1", LevelOne);
        Host.AddScene("SkiSafari", SkiLevel);
    }

    static void Menu()
    {
        Obj("Menu", 0, 0).AddComponent<MenuController>();
    }

    static void LevelOne()
    {
        GameObject ground = Wall("Ground", 0, -1, 60, 1);
        Wall("Left Wall", -25, 2, 1, 6);
        Wall("Right Wall", 25, 2, 1, 6);
        gameController = Controller();
        Obj("Back", 0, 0).AddComponent<MenuController>();
        GameObject victoryCanvas = Obj("Victory Canvas", 0, 0);
        gameController.victoryCanvasGroup = victoryCanvas.AddComponent<CanvasGroup>();
        gameController.victoryCanvasGroup.alpha = 0;
        gameController.videoPlayer = Obj("Victory Video", 0, 0).AddComponent<VideoPlayer>();
        gameController.victoryAudio = Audio(Obj("Victory Audio", 0, 0));

        klee = Klee(3, 0, null);
        klee.tag = "Player1";
        kaeya = Kaeya(-2, 0, null);
        kaeya.tag = "Player2";

        Diamond diamond = Trigger("Diamond", -3, 0, 0.5f, 0.5f).AddComponent<Diamond>();
        diamond.DiamondState = 1;
        diamond.Ice = Hidden("Ice", diamond.transform);
        Trigger("Jean Power", 8, 0, 1, 1).AddComponent<JeanPower>();

        Switch theSwitch = Trigger("Switch", -10, -0.3f, 1, 0.4f).AddComponent<Switch>();
        theSwitch.thisSwitch = theSwitch.transform;
        theSwitch.platform = Wall("Platform", -10, 3, 2, 0.3f).transform;
        theSwitch.platformYPositionRange = new Vector2(3, 1);
        theSwitch.Jean = Obj("Jean", 100, 0).transform;

        Water water = Trigger("Water", -14, 0, 2, 1).AddComponent<Water>();
        water.canPlayer2Swim = true;
        water.Ice = Hidden("Ice", water.transform);
        GameObject door = Trigger("Door", -18, 0, 1, 1.5f);
        door.AddComponent<Animator>();
        door.AddComponent<Door>();

        BirthDawei birthDawei = Obj("Birth DaWei", 12, 0).AddComponent<BirthDawei>();
        birthDawei.DaWeiPrefab = DaWei();
    }

    static void SkiLevel()
    {
        ZippyTerrain2D terrain = Obj("Terrain", 0, 0, null, "Ground").AddComponent<ZippyTerrain2D>();
        terrain.gameObject.layer = GroundLayer;
        for (float x = -40; x <= 600; x += 10)
        {
            terrain.points.Add(new Vector2(x, GroundY(x)));
        }

        GameObject player = Obj("Snow Monster", 0, 1, null, "Player");
        player.AddComponent<Rigidbody2D>().mass = 10;
        player.AddComponent<CircleCollider2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.6f);
        player.AddComponent<Animator>();
        monster = player.AddComponent<SnowMonster>();
        monster.Chain = Obj("Chain", -1, 0, player.transform);
        monster.FirstBedPosition = Obj("First Bed Position", -2, 0, player.transform).transform;
        monster.FirstHingeJoint2D = player.AddComponent<HingeJoint2D>();
        monster.FirstHingeJoint2D.enabled = false;
        monster.CaptureTransform = Obj("Capture", 0, -0.5f, player.transform).transform;

        GameController_SkiSafari controller = Obj("GameController_SkiSafari", 0, 0).AddComponent<GameController_SkiSafari>();
        controller.snowMonster = monster;
        controller.rigidbody2D = player.GetComponent<Rigidbody2D>();
        controller.Player = player;
        controller.MenuAudioSource = Audio(Obj("Menu Audio", 0, 0));
        controller.GameAudioSource = Audio(Obj("Game Audio", 0, 0));
        controller.GameOverAudioSource = Audio(Obj("Game Over Audio", 0, 0));
        controller.warningImage = Ui("Warning", null);
        controller.RockExplosion = Effect("Rock Explosion");
        controller.eaglePrefab = Eagle();
        controller.eagleSpawnPoint = Obj("Eagle Spawn Point", -10, 10).transform;
        AudioManager audioManager = Obj("AudioManager", 0, 0).AddComponent<AudioManager>();
        audioManager.CharactersAudioSource = Audio(audioManager.gameObject);
        audioManager.KleeAudioClips = Clips(2);
        audioManager.DilucAudioClips = Clips(2);
        audioManager.JeanAudioClips = Clips(2);
        audioManager.LisaAudioClips = Clips(2);
        audioManager.KeayaAudioClips = Clips(2);
        audioManager.XierAudioClips = Clips(2);
        audioManager.KafukaAudioClips = Clips(2);
        audioManager.QingQueAudioClips = Clips(2);
        controller.audioManager = audioManager;
        gameController = Controller();
        Obj("Back", 0, 0).AddComponent<MenuController>();

        GameObject cameraObject = Obj("Main Camera", 10, 5, null, "MainCamera");
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 8;
        controller.camera = camera;
        ZippyTerrain2DCameraFollow follow = cameraObject.AddComponent<ZippyTerrain2DCameraFollow>();
        follow.target = player.transform;
        follow.gameController = controller;
        follow.camera = camera;
        follow.canvasGroup = Obj("Title Canvas", 0, 0).AddComponent<CanvasGroup>();
        follow.uiAudioSource = Audio(cameraObject);

        DistanceBasedScore distanceBasedScore = Obj("Score", 0, 0).AddComponent<DistanceBasedScore>();
        distanceBasedScore.player = player.transform;
        score = distanceBasedScore.scoreText = Ui("Score Text", null).gameObject.AddComponent<TextMeshProUGUI>();

        GameObject bedCar = BedCar();
        UnityEngine.Object.Instantiate(bedCar, new Vector3(35, GroundY(35) + 1, 0), Quaternion.identity);
        BirthObjects birthObjects = Obj("Birth Objects", 0, 0).AddComponent<BirthObjects>();
        birthObjects.ZombiePrefabs = new List<GameObject> { Zombie() };
        birthObjects.ZombieBirthPoints = new List<Transform> { Point(60), Point(100), Point(140) };
        birthObjects.GiantZombiePrefab = new List<GameObject>();
        birthObjects.BedPrefab = bedCar;
        birthObjects.BedBirthPoint = Point(20);
        birthObjects.birthLawnMowers = true;
        birthObjects.LawnMowerPrefab = LawnMower();
        birthObjects.LawnMowerBirthPoint = Point(30);
        birthObjects.birthCharacters = true;
        birthObjects.CharacterPrefabs = Characters();
        birthObjects.CharacterBirthPoints = new[] { Point(45), Point(60) };

        Trigger("Rock", 150, GroundY(150) + 0.5f, 1, 1).AddComponent<Rock>();
    }

    // The ski level's ground: flat where the player starts, then downhill.
    public static float GroundY(float x) => x <= 10 ? 0 : -(x - 10) * 0.15f;

    /// <summary>What a player would see of the scene, a line.</summary>
    public static string Describe()
    {
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (scene == "SkiSafari")
        {
            List<string> cars = monster.BedCars.ConvertAll(car => car.StandingPlayer == null ? "empty" : car.StandingPlayer.name);
            return $"{scene}: score {score.text}, MonsterState {monster.MonsterState}, bed cars [{string.Join(", ", cars)}]";
        }
        if (scene == "Level1")
        {
            return $"{scene}: Klee {Player(klee)}, Kaeya {Player(kaeya)}, victory {gameController.videoPlayer.isPlaying} (canvas alpha {gameController.victoryCanvasGroup.alpha:0.00})";
        }
        return scene;
    }

    static string Player(Component player) =>
        player == null ? "gone" : $"at {player.transform.position}" + (player.gameObject.activeSelf ? "" : ", drawn in");

    static GameController Controller()
    {
        GameController controller = Obj("GameController", 0, 0).AddComponent<GameController>();
        GameObject death = Obj("Death", 0, 0);
        Obj("Death Animation", 0, 0, death.transform).AddComponent<Animator>();
        controller.DeathPrefab = Host.Prefab(death);
        return controller;
    }

    static Player_Klee Klee(float x, float y, GameObject bomb)
    {
        Player_Klee klee = Character("Klee", x, y, out SpriteRenderer head, out Image blood, out GameObject ice).AddComponent<Player_Klee>();
        klee.KleeHead = head;
        klee.KleeHeadSprites = Sprites(3);
        klee.BloodImage = blood;
        klee.Ice = ice;
        klee.DeathImage = Hidden("Death Image", klee.transform);
        klee.gameController = gameController;
        klee.GroundLayer = Ground;
        klee.downRayDistance = 0.6f;
        klee.Bomb = Obj("Bomb", 0.1f, 0.2f, klee.transform).transform;
        klee.objectToLaunch = bomb;
        klee.audioSource = Audio(klee.gameObject);
        klee.audioClips = Clips(8);
        return klee;
    }

    static Player_Kaeya Kaeya(float x, float y, GameObject snowFlake)
    {
        Player_Kaeya kaeya = Character("Kaeya", x, y, out SpriteRenderer head, out Image blood, out _).AddComponent<Player_Kaeya>();
        kaeya.KleeHead = head;
        kaeya.KleeHeadSprites = Sprites(3);
        kaeya.BloodImage = blood;
        kaeya.DeathImage = Hidden("Death Image", kaeya.transform);
        kaeya.gameController = gameController;
        kaeya.GroundLayer = Ground;
        kaeya.downRayDistance = 0.6f;
        kaeya.SnowFlakePrefab = snowFlake;
        kaeya.audioSource = Audio(kaeya.gameObject);
        kaeya.audioClips = Clips(9);
        return kaeya;
    }

    // The eight characters that BirthObjects chooses from, each with what its skill makes.
    static List<GameObject> Characters()
    {
        GameObject thunderBall = Host.Prefab(Obj("ThunderBall", 0, 0));
        thunderBall.AddComponent<CircleCollider2D>().isTrigger = true;
        thunderBall.AddComponent<ThunderBall>().deathEffect = Effect("Thunder Effect");

        Lisa lisa = Character("Lisa", 0, 0, out SpriteRenderer head, out Image blood, out GameObject ice).AddComponent<Lisa>();
        (lisa.LisaHead, lisa.LisaHeadSprites, lisa.BloodImage, lisa.Ice, lisa.groundLayer) = (head, Sprites(3), blood, ice, Ground);
        lisa.thunderBallPrefab = thunderBall;

        GameObject fireChicken = Host.Prefab(Obj("FireChicken", 0, 0, null, "FireChicken"));
        fireChicken.AddComponent<SpriteRenderer>();
        Body(fireChicken, 0.4f, 0.4f);
        FireChicken chicken = fireChicken.AddComponent<FireChicken>();
        (chicken.deathEffect, chicken.groundLayer, chicken.Ice) = (Effect("Fire Effect"), Ground, Hidden("Ice", fireChicken.transform));
        Diluc diluc = Character("Diluc", 0, 0, out head, out blood, out ice).AddComponent<Diluc>();
        (diluc.DilucHead, diluc.DilucHeadSprites, diluc.BloodImage, diluc.Ice, diluc.groundLayer) = (head, Sprites(3), blood, ice, Ground);
        diluc.fireChickenPrefab = fireChicken;

        Jean jean = Character("Jean", 0, 0, out head, out blood, out ice).AddComponent<Jean>();
        (jean.JeanHead, jean.JeanHeadSprites, jean.BloodImage, jean.Ice, jean.groundLayer) = (head, Sprites(3), blood, ice, Ground);

        GameObject bomb = Host.Prefab(Obj("Bomb", 0, 0, null, "Bomb"));
        Body(bomb, 0.3f, 0.3f);
        bomb.AddComponent<Bomb>().ExplosionPrefab = Effect("Bomb Explosion");
        GameObject klee = Klee(0, 0, bomb).gameObject;

        GameObject snowFlake = Host.Prefab(Obj("SnowFlake", 0, 0, null, "Snow"));
        snowFlake.AddComponent<SpriteRenderer>();
        Body(snowFlake, 0.3f, 0.3f);
        snowFlake.AddComponent<SnowFlake>().Explosion = Obj("Snow Explosion", 0, 0, snowFlake.transform).AddComponent<ParticleSystem>();
        GameObject kaeya = Kaeya(0, 0, snowFlake).gameObject;

        Xier xier = Character("Xier", 0, 0, out head, out _, out _).AddComponent<Xier>();
        (xier.XierHead, xier.XierHeadSprites) = (head, Sprites(3));

        GameObject mahjong = Host.Prefab(Obj("Mahjong", 0, 0));
        Mahjong tiles = mahjong.AddComponent<Mahjong>();
        tiles.isStart = true;
        tiles.mahjongTiles = new List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            GameObject tile = Obj("Mahjong_siwan", i * 0.6f, 0, mahjong.transform);
            Body(tile, 0.4f, 0.5f);
            tile.AddComponent<Mahjong_siwan>().Explosion = Effect("Mahjong Explosion");
            tile.SetActive(false);
            tiles.mahjongTiles.Add(tile.transform);
        }
        Qingque qingque = Character("Qingque", 0, 0, out head, out blood, out ice).AddComponent<Qingque>();
        (qingque.QingqueHead, qingque.QingqueHeadSprites, qingque.BloodImage, qingque.Ice, qingque.groundLayer) = (head, Sprites(3), blood, ice, Ground);
        (qingque.thunderBallPrefab, qingque.isMoving) = (mahjong, true);

        Kafuka kafuka = Character("Kafuka", 0, 0, out head, out blood, out ice).AddComponent<Kafuka>();
        (kafuka.KafukaHead, kafuka.KafukaHeadSprites, kafuka.BloodImage, kafuka.Ice, kafuka.groundLayer) = (head, Sprites(3), blood, ice, Ground);
        (kafuka.thunderBallPrefab, kafuka.isMoving) = (thunderBall, true);

        List<GameObject> characters = new List<GameObject> { lisa.gameObject, diluc.gameObject, jean.gameObject, klee, kaeya, xier.gameObject, qingque.gameObject, kafuka.gameObject };
        characters.ForEach(character => Host.Prefab(character));
        return characters;
    }

    static GameObject Character(string name, float x, float y, out SpriteRenderer head, out Image blood, out GameObject ice)
    {
        GameObject character = Obj(name, x, y);
        character.AddComponent<SpriteRenderer>().sprite = Blank();
        character.AddComponent<Animator>();
        Body(character, 0.5f, 1).constraints = RigidbodyConstraints2D.FreezeRotation;
        head = Obj("Head", 0, 0.3f, character.transform).AddComponent<SpriteRenderer>();
        blood = Ui("Blood", character.transform);
        ice = Hidden("Ice", character.transform);
        return character;
    }

    static GameObject DaWei()
    {
        GameObject daWei = Host.Prefab(Obj("DaWei", 0, 0));
        daWei.AddComponent<SpriteRenderer>();
        daWei.AddComponent<Animator>();
        Body(daWei, 0.6f, 1).constraints = RigidbodyConstraints2D.FreezeRotation;
        DaWei script = daWei.AddComponent<DaWei>();
        script.BloodImage = Ui("Blood", daWei.transform);
        script.DaWeiHead = Obj("Head", 0, 0.4f, daWei.transform).AddComponent<SpriteRenderer>();
        script.DaWeiHeadSprites = Sprites(3);
        script.groundLayer = Ground;
        script.Ice = Hidden("Ice", daWei.transform);
        script.itemPrefab = new GameObject[3];
        for (int style = 0; style < 3; style++)
        {
            GameObject item = Host.Prefab(Obj("DaWei Item " + style, 0, 0));
            item.AddComponent<SpriteRenderer>();
            Body(item, 0.3f, 0.3f);
            DaWeiItem daWeiItem = item.AddComponent<DaWeiItem>();
            daWeiItem.ItemStyle = style;
            daWeiItem.deathEffect = Obj("Hit Effect", 0, 0, item.transform).AddComponent<ParticleSystem>();
            script.itemPrefab[style] = item;
        }
        return daWei;
    }

    static GameObject BedCar()
    {
        GameObject bedCar = Host.Prefab(Obj("Bed Car", 0, 0));
        Body(bedCar, 1.5f, 0.5f).constraints = RigidbodyConstraints2D.FreezeRotation;
        BedCar car = bedCar.AddComponent<BedCar>();
        car.ForwardJoint = bedCar.AddComponent<HingeJoint2D>();
        car.ForwardJoint.enabled = false;
        car.NextBedPosition = Obj("Next Bed Position", -2, 0, bedCar.transform).transform;
        car.StandPosition = Obj("Stand Position", 0, 1, bedCar.transform).transform;
        return bedCar;
    }

    static GameObject Zombie()
    {
        GameObject zombie = Host.Prefab(Obj("Zombie", 0, 0, null, "Zombie"));
        zombie.transform.localScale = new Vector3(0.25f, 0.25f, 1);
        zombie.AddComponent<SpriteRenderer>().sprite = Blank();
        Body(zombie, 4, 4).constraints = RigidbodyConstraints2D.FreezeRotation;
        ZombieMovement movement = zombie.AddComponent<ZombieMovement>();
        movement.groundCheck = Obj("Ground Check", 0, -1.6f, zombie.transform).transform;
        movement.groundLayer = Ground;
        movement.DieExplosion = Effect("Zombie Explosion");
        return zombie;
    }

    static GameObject LawnMower()
    {
        GameObject lawnMower = Host.Prefab(Obj("Lawn Mower", 0, 0));
        Body(lawnMower, 1, 0.5f);
        LawnMower mower = lawnMower.AddComponent<LawnMower>();
        mower.speed = 2;
        mower.groundLayer = Ground;
        mower.audioSource = Audio(lawnMower);
        return lawnMower;
    }

    static GameObject Eagle()
    {
        GameObject eagle = Host.Prefab(Obj("Eagle", 0, 0));
        Eagle script = eagle.AddComponent<Eagle>();
        script.groundLayer = Ground;
        script.GrabTransform = Obj("Grab", 0, -1, eagle.transform).transform;
        script.trailRenderer = eagle.AddComponent<TrailRenderer>();
        script.SpeedUpTrail = Obj("Speed Up Trail", 0, 0, eagle.transform).AddComponent<ParticleSystem>();
        return eagle;
    }

    static GameObject Obj(string name, float x, float y, Transform parent = null, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Hidden(string name, Transform parent)
    {
        GameObject go = Obj(name, 0, 0, parent);
        go.SetActive(false);
        return go;
    }

    static Transform Point(float x) => Obj("Birth Point", x, GroundY(x) + 1).transform;

    static GameObject Wall(string name, float x, float y, float width, float height)
    {
        GameObject wall = Obj(name, x, y, null, "Ground");
        wall.layer = GroundLayer;
        wall.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return wall;
    }

    static GameObject Trigger(string name, float x, float y, float width, float height)
    {
        GameObject trigger = Obj(name, x, y);
        BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
        (box.size, box.isTrigger) = (new Vector2(width, height), true);
        return trigger;
    }

    static Rigidbody2D Body(GameObject go, float width, float height)
    {
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go.AddComponent<Rigidbody2D>();
    }

    static Image Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        return go.AddComponent<Image>();
    }

    static AudioSource Audio(GameObject go) => go.AddComponent<AudioSource>();

    static ParticleSystem Effect(string name) => Host.Prefab(Obj(name, 0, 0)).AddComponent<ParticleSystem>();

    static Sprite Blank() => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));

    static Sprite[] Sprites(int count) => Array.ConvertAll(new Sprite[count], _ => Blank());

    static AudioClip[] Clips(int count) => Array.ConvertAll(new AudioClip[count], _ => new AudioClip());
}
