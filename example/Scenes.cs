/*
 * Start resets the engine, registers Intro and Game as the builders for build indexes 0 and 1, and
 * loads the requested one. Each builder creates its objects in code. It sets public members
 * directly, sets private serialized fields through Set, and fills asset slots with named empty
 * placeholders from Asset. Game also makes nine stone prefabs through Piece and splits them over
 * the Spawner's five chapter lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

/// <summary>
/// The host's part: builds the two scenes as the editor would have, with placeholder clips.
/// Scene 0 is the intro, scene 1 the game.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Every stone root goes on layer 8, and the masks built from it are 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int StoneLayer = 8;

    public static void Start(int buildIndex)
    {
        Engine.Reset();
        // Both builders are registered before the load, so a later SceneManager.LoadScene to
        // either index finds one.
        SceneManager.Register(0, Intro);
        SceneManager.Register(1, Game);
        Engine.Load(buildIndex);
    }

    static void Intro()
    {
        MainCamera();
        var video = new GameObject("Video");
        // The player and TransitionFromVideo share this 3-second clip, and the VideoPlayer raises
        // loopPointReached once Time.time is 3 past its Start.
        var clip = new VideoClip { name = "IntroVideo", length = 3 };
        video.AddComponent<VideoPlayer>().clip = clip;
        video.AddComponent<TransitionFromVideo>().clip = clip;
        new GameObject("Settings").AddComponent<SettingsScript>();
        AudioManager();
    }

    static void Game()
    {
        var camera = MainCamera();
        var spawnerObject = Place(new GameObject("Spawner"), 0, 2);
        var scrolling = camera.gameObject.AddComponent<CameraMovement>();
        scrolling.AlsoMoveThese = new List<Transform> { spawnerObject.transform };
        scrolling.MaxBottomY = 0;
        scrolling.MaxTopY = 40;
        var cinemachine = new GameObject("CinemachineCamera").AddComponent<CinemachineCamera>();
        cinemachine.gameObject.SetActive(false);

        var spawner = spawnerObject.AddComponent<Spawner>();
        spawner._spawnTimer = 2;
        // Range(1, 9) yields 1 to 9. Chapter one gets Stone1 and Stone2, two gets Stone3 and
        // Stone4, three gets Stone5 and Stone6, four gets Stone7 and Stone8, and five gets only
        // Stone9.
        var pieces = Enumerable.Range(1, 9).Select(Piece).ToList();
        spawner.ChapterOneItems = pieces.GetRange(0, 2);
        spawner.ChapterTwoItems = pieces.GetRange(2, 2);
        spawner.ChapterThreeItems = pieces.GetRange(4, 2);
        spawner.ChapterFourItems = pieces.GetRange(6, 2);
        spawner.ChapterFiveItems = pieces.GetRange(8, 1);
        var music = spawnerObject.AddComponent<AudioSource>();
        music.clip = Asset<AudioClip>("Music");
        music.loop = true;
        music.Play();
        var endGame = spawnerObject.AddComponent<EndGame>();

        var floor = Place(new GameObject("Floor"), 0, -4);
        // The physics step has no collision, so Floor and Despawner are reached only through the
        // touch and trigger commands.
        floor.AddComponent<BoxCollider2D>();
        floor.AddComponent<Floor>().spawner = spawner;
        var despawner = Place(new GameObject("Despawner"), 0, -15);
        despawner.AddComponent<BoxCollider2D>();
        despawner.AddComponent<Despawner>().spawner = spawner;
        var troublemaker = new GameObject("Troublemaker");
        troublemaker.AddComponent<Troublemaker>();
        AudioManager();

        var canvas = new GameObject("EndCanvas").AddComponent<CanvasGroup>();
        canvas.alpha = 0;
        // The end canvas starts invisible and lets pointer rays through, against the CanvasGroup
        // defaults of 1, true and true.
        canvas.interactable = canvas.blocksRaycasts = false;
        var button = Place(new GameObject("EndButton"), 0, -2);
        var buttonSprite = button.AddComponent<SpriteRenderer>();
        button.AddComponent<BoxCollider2D>().enabled = false;
        button.AddComponent<QuitGameScript>();
        // The button is inactive and its collider disabled, so it cannot be named or clicked until
        // both change.
        button.SetActive(false);
        Set(endGame, ("_cinemachineCamera", cinemachine), ("_endGameCanvas", canvas), ("_endGameButton", buttonSprite),
            ("_objectsToActivateOnEndGame", new List<GameObject> { button }),
            ("_objectsToDeactivateOnEndGame", new List<GameObject> { troublemaker }),
            ("_gongSound", Asset<AudioClip>("Gong")), ("_zenLoop", Asset<AudioClip>("ZenLoop")),
            ("_sfxMixerGroup", Asset<AudioMixerGroup>("Sfx")));
    }

    // A piece prefab: Stone1 cannot be problematic, Stone2 starts problematic.
    static DragableItem Piece(int number)
    {
        var root = new GameObject("Stone" + number) { layer = StoneLayer };
        // The collider and sprite sit on Body and the Rigidbody2D on the root. Physics2D therefore
        // finds the collider through the root's children and delivers collision messages to both
        // Body and the root.
        var body = Child(root, "Body");
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<BoxCollider2D>();
        // The systems are created in this order, so particles[0], [1] and [2] are the warning,
        // problematic and defuse systems below.
        var particles = new[] { "WarningParticles", "ProblematicParticles", "DefuseParticles" }
            .Select(name => Child(root, name).AddComponent<ParticleSystem>()).ToArray();
        root.AddComponent<Rigidbody2D>();
        var item = root.AddComponent<DragableItem>();
        var problems = root.AddComponent<ProblematicStatesController>();
        var audio = root.AddComponent<AudioSource>();
        var animator = root.AddComponent<Animator>();
        Set(root.AddComponent<StoneSoundScript>(), ("_layerMask", (LayerMask)(1 << StoneLayer)));
        Set(item, ("_dragableChild", body), ("_slowDownLayerMask", (LayerMask)(1 << StoneLayer)));
        problems.CanBeProblematic = number != 1;
        Set(problems, ("_startsProblematic", number == 2), ("_animator", animator), ("_audioSource", audio),
            ("_toShakeTransform", body.transform), ("_hoverSound", Asset<AudioClip>("Hover")),
            ("_idleAnim", Asset<AnimationClip>("Idle")), ("_hoverAnim", Asset<AnimationClip>("HoverAnim")),
            ("_warningSound", Asset<AudioClip>("Warning")), ("_warningAnim", Asset<AnimationClip>("WarningAnim")),
            ("_warningParticles", particles[0]), ("_problematicSound", Asset<AudioClip>("Problematic")),
            ("_problematicAnim", Asset<AnimationClip>("ProblematicAnim")), ("_problematicParticles", particles[1]),
            ("_defuseSound", Asset<AudioClip>("Defuse")), ("_defuseParticles", particles[2]));
        Engine.KeepAsPrefab(root);
        return item;
    }

    static Camera MainCamera()
    {
        var camera = new GameObject("MainCamera");
        // The camera is placed at z = -10 and is the only Camera in each scene, so Camera.main
        // returns it.
        camera.transform.position = new Vector3(0, 0, -10);
        return camera.AddComponent<Camera>();
    }

    static void AudioManager() => Set(new GameObject("AudioManager").AddComponent<AudioManager>(),
        ("_stoneClips", new List<AudioClip> { Asset<AudioClip>("StoneHitA"), Asset<AudioClip>("StoneHitB") }));

    static GameObject Place(GameObject go, float x, float y)
    {
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // worldPositionStays false keeps the child at zero local offset, so it starts at the
        // parent's position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // A named blank placeholder for an asset.
    static T Asset<T>(string name) where T : Object, new() => new T { name = name };

    // Serialized private fields, set the way the editor sets them.
    static void Set(object target, params (string field, object value)[] fields)
    {
        // Only non-public instance fields declared on the target's own type are found. A
        // misspelled name, a public field or a private field of a base class gives null, and
        // SetValue then throws NullReferenceException. A value of the wrong type throws
        // ArgumentException.
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
