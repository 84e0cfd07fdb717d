// The example plays the engine's part: it builds the scenes the way the Unity scenes hold them,
// runs the frames, hands in the player's input read from standard input, one command a line,
// and shows what was drawn. Commands: show, click NAME, press NAME, release NAME,
// drag NAME DX DY, tap X Y, key escape|menu, wait S, pause, resume, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] _args)
    {
        Host.Output = Console.WriteLine;
        Scenes.Start();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit")
                break;
            foreach (string output in Commands.Execute(line))
                Console.WriteLine(output);
        }
    }
}

/// <summary>The scenes of the game, built as the Unity scenes hold them.</summary>
public static class Scenes
{
    /// <summary>Registers the scene builders and builds the startup scene.</summary>
    public static void Start()
    {
        Host.RegisterScene("main_menu", MainMenu);
        Host.RegisterScene("*", Level);
        Host.RegisterScene("startup", Startup);
        Host.LoadScene("startup");
    }

    static AudioClip Clip(string _name, float _seconds)
    {
        return AudioClip.Create(_name, (int)(_seconds * 44100), 1, 44100, false, false);
    }

    static Animation Clips(GameObject _go, params string[] _clips)
    {
        Animation anim = _go.AddComponent<Animation>();
        foreach (string clip in _clips)
        {
            string[] parts = clip.Split(':');
            anim.AddClip(new AnimationClip { name = parts[0], length = float.Parse(parts[1], CultureInfo.InvariantCulture) }, parts[0]);
        }
        return anim;
    }

    static GameObject Child(GameObject _parent, string _name, Vector3 _localPosition)
    {
        GameObject go = new GameObject(_name);
        go.transform.parent = _parent.transform;
        go.transform.localPosition = _localPosition;
        return go;
    }

    static BoxCollider Box(GameObject _go, Vector3 _size)
    {
        BoxCollider box = _go.AddComponent<BoxCollider>();
        box.size = _size;
        return box;
    }

    public static PhysicMaterial sFloorMaterial = new PhysicMaterial("Wood");

    /// <summary>The startup scene: the Core object and the camera object.</summary>
    static void Startup()
    {
        GameObject camera = new GameObject("GameCamera");
        camera.SetActive(false);
        GameObject eye = Child(camera, "Camera", new Vector3(0f, 20f, -20f));
        eye.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();
        eye.AddComponent<AudioListener>();
        eye.AddComponent<AudioSource>();
        eye.AddComponent<AudioSource>();
        eye.AddComponent<AudioSource>();
        eye.AddComponent<AudioSource>().loop = true;
        camera.AddComponent<GameCamera>();
        camera.AddComponent<CameraMover>();
        camera.AddComponent<HideEffect>();

        GameObject core = new GameObject("Core");
        core.SetActive(false);
        Core coreScript = core.AddComponent<Core>();
        coreScript.mFonts = new List<Core.FontElement>();
        coreScript.mCameraObject = camera;
        core.AddComponent<AchievementGUIManager>();
        core.AddComponent<LevelManager>();
        SoundSystem sound = core.AddComponent<SoundSystem>();
        sound.mMusic = new[] { Clip("cat_f", 60f) };
        sound.mSounds = new[] { "RoomSlide", "OpenDoor", "ScoresSound", "Star", "HiScores", "KittenRavelGet", "KittenRavelLost" }
            .Select(_id => new SoundSystem.GameSound { mId = _id, mClip = Clip(_id, 0.5f) }).ToArray();
        sound.mCollideSounds = new List<SoundSystem.CollideSound> { new SoundSystem.CollideSound { mMaterial = sFloorMaterial, mClip = Clip("WoodHit", 0.2f) } };
        InAppPurchase iap = core.AddComponent<InAppPurchase>();
        iap.mInAppGoogle = core.AddComponent<InAppPurchaseGoogle>();
        core.AddComponent<NotificationManager>();

        camera.SetActive(true);
        core.SetActive(true);
    }

    /// <summary>The menu rooms: rooms 1 to 6 sit 60 degrees apart around the menu camera's
    /// pivot, room 0 is the start screen's view with the menu kitten beside the menu buttons; a
    /// door in each room that has an episode. The camera turns on the pivot, so a neighbouring
    /// room (its door, the kitten) is out of view, never under Left or Right.</summary>
    static void MainMenu()
    {
        GameObject menu = new GameObject("MainMenu");
        menu.SetActive(false);
        MainMenuManager manager = menu.AddComponent<MainMenuManager>();
        GameObject pivot = Child(menu, "CameraPivot", new Vector3(-4f, 0f, -10f));
        Camera camera = Child(pivot, "MenuCamera", new Vector3(0f, 2f, 0f)).AddComponent<Camera>();
        camera.enabled = false;

        GameObject kittenParent = Child(menu, "KittenPivot", Vector3.zero);
        Clips(kittenParent, "kitten_jump:1");
        GameObject kitten = Child(kittenParent, "MenuKitten", Vector3.zero);
        Box(kitten, new Vector3(2f, 2f, 2f));
        manager.mKittenMainMenu = kitten.AddComponent<KittenMainMenu>();
        Clips(kitten, "idle:2", "idle_ear:1");
        AnimationManager kittenAnims = kitten.AddComponent<AnimationManager>();
        kittenAnims.mAnimationDatas = new List<AnimationManager.AnimationData>
        {
            new AnimationManager.AnimationData { mId = "idle", mState = AnimationManager.State.IDLE, mWeight = 1f },
            new AnimationManager.AnimationData { mId = "idle_ear", mState = AnimationManager.State.FOR_CLICK, mWeight = 1f, mPlayOnClick = true },
        };
        manager.mMenuKitten = kitten;

        LevelsSet levels = LevelSetParser.GetLevelSet("Xml/Levels");
        List<GameObject> rooms = new List<GameObject>();
        List<GameObject> doors = new List<GameObject>();
        for (int i = 0; i <= 6; i++)
        {
            float angle = i * 60f * Mathf.Deg2Rad;
            GameObject room = Child(menu, i == 0 ? "MenuRoom" : "room" + i, pivot.transform.localPosition + new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * 12f);
            room.transform.localRotation = Quaternion.Euler(0f, i * 60f, 0f);
            rooms.Add(room);
            if (i == 0 || i > levels.Episodes.Count)
                continue;
            GameObject door = Child(room, "door" + i, new Vector3(0f, 1.5f, 0f));
            Box(door, new Vector3(3f, 3f, 0.5f));
            Clips(door, "doors_open01:1", "doors_close01:1", "doors_glow:2");
            EpisodeDoor episodeDoor = door.AddComponent<EpisodeDoor>();
            episodeDoor.mCurEpisode = i - 1;
            episodeDoor.mClosed = Child(door, "closed", Vector3.zero);
            doors.Add(door);
        }
        manager.mRoomObjects = rooms.ToArray();
        manager.mDoors = doors.ToArray();
        manager.mRoomAnims = new List<MainMenuManager.RoomAnims>();
        menu.SetActive(true);
    }

    /// <summary>A level: the GameManager with the kitten, the ravel, the floor and the drag
    /// effect. The camera starts over the ravel; the kitten sits ahead of the
    /// ravel, and behind the ravel the floor ends.</summary>
    static void Level()
    {
        GameObject level = new GameObject("Level");
        level.SetActive(false);
        GameManager manager = level.AddComponent<GameManager>();
        manager.mFloatZone = new Rect(-6f, 6f, 12f, -12f);

        GameObject floor = Child(level, "Floor", new Vector3(0f, -0.5f, 6f));
        floor.layer = LayerMask.NameToLayer("Floor");
        Box(floor, new Vector3(30f, 1f, 36f)).material = sFloorMaterial;

        GameObject kitten = Child(level, "Kitten", new Vector3(0f, 1f, 10f));
        BoxCollider trigger = Box(kitten, new Vector3(3f, 2f, 3f));
        trigger.isTrigger = true;
        kitten.AddComponent<Kitten>();
        kitten.AddComponent<BodyRotate>();
        GameObject body = Child(kitten, "KittenBody", Vector3.zero);
        Clips(body, "sleep:2", "catch:1.5", "loss:1.5");
        AnimationManager anims = body.AddComponent<AnimationManager>();
        anims.mTouchCollider = trigger;
        anims.mCatLocation = AchievementManager.CatPosition.LEVEL;
        anims.mAnimationDatas = new List<AnimationManager.AnimationData>
        {
            new AnimationManager.AnimationData { mId = "sleep", mState = AnimationManager.State.IDLE, mWeight = 1f, mWithHeadRotation = true },
            new AnimationManager.AnimationData { mId = "catch", mState = AnimationManager.State.ON_TRIGGER_ENTER, mWeight = 1f, mWithHeadRotation = true },
            new AnimationManager.AnimationData { mId = "loss", mState = AnimationManager.State.ON_TRIGGER_EXIT, mWeight = 1f },
        };

        GameObject ravel = Child(level, "Ravel", new Vector3(0f, 0.55f, -4f));
        ravel.layer = LayerMask.NameToLayer("Ravel");
        ravel.AddComponent<SphereCollider>();
        Rigidbody rb = ravel.AddComponent<Rigidbody>();
        rb.drag = 0.5f;
        ravel.AddComponent<Ravel>();

        GameObject drag = Child(level, "DragEffect", Vector3.zero);
        drag.AddComponent<Renderer>();
        drag.AddComponent<DragEffect>();
        level.SetActive(true);
    }
}

/// <summary>The commands a player types, carried out on the running game.</summary>
public static class Commands
{
    public static IEnumerable<string> Execute(string _line)
    {
        string[] words = _line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return new string[0];
        Func<int, float> number = _i => float.Parse(words[_i], CultureInfo.InvariantCulture);
        Vector2 at;
        switch (words[0])
        {
            case "show":
                return Show();
            case "wait":
                Host.Run(number(1));
                break;
            case "key":
                Host.Key(words[1] == "menu" ? KeyCode.Menu : KeyCode.Escape);
                Host.Frame();
                // one more frame, as for a click
                Host.Frame();
                break;
            case "pause":
            case "resume":
                Host.Pause(words[0] == "pause");
                Host.Frame();
                break;
            case "tap":
                Click(new Vector2(number(1), number(2)), true, true);
                break;
            case "click":
            case "press":
            case "release":
            case "drag":
                string name = string.Join(" ", words.Skip(1).Take(words[0] == "drag" ? words.Length - 3 : words.Length - 1));
                bool solid;
                if (!Find(name, out at, out solid))
                {
                    // a held element that has gone away is released where it was pressed
                    if (words[0] != "release" || sPressedAt == null)
                        return new[] { "nothing named " + name + " is shown" };
                    at = sPressedAt.Value;
                }
                if (words[0] == "drag")
                    Drag(at, new Vector2(number(words.Length - 2), number(words.Length - 1)));
                else
                    Click(at, words[0] != "release", words[0] != "press", solid);
                break;
            default:
                return new[] { "unknown command: " + words[0] };
        }
        return new string[0];
    }

    static Vector2? sPressedAt;

    static void Click(Vector2 _at, bool _press, bool _release, bool _touch = false)
    {
        sPressedAt = _release ? (Vector2?)null : _at;
        if (_press)
        {
            if (_touch)
                Host.Touch(_at);
            Host.MouseDown(_at);
            Host.Frame();
        }
        if (_release)
        {
            Host.MouseUp(_at);
            Host.Frame();
            // one more frame, so that a screen the click opened has drawn itself
            Host.Frame();
        }
    }

    static void Drag(Vector2 _at, Vector2 _by)
    {
        Host.MouseDown(_at);
        Host.Frame();
        for (int i = 1; i <= 5; i++)
        {
            Host.MouseMove(_at + _by * (i / 5f));
            Host.Frame();
        }
        Host.MouseUp(_at + _by);
        Host.Frame();
    }

    /// <summary>The centre of where NAME was last drawn, or of where the 3D object NAME
    /// appears, in GUI coordinates.</summary>
    public static bool Find(string _name, out Vector2 _at, out bool _solid)
    {
        Drawing drawn = Host.Drawn.LastOrDefault(_d => _d.Object == _name);
        _solid = drawn == null;
        if (drawn != null)
        {
            _at = drawn.Rect.center;
            return true;
        }
        Collider collider = Solids().FirstOrDefault(_c => _c.name == _name);
        _at = collider == null ? Vector2.zero : GuiPoint(collider);
        return collider != null;
    }

    /// <summary>The 3D objects on view: none while no main camera is on.</summary>
    static IEnumerable<Collider> Solids()
    {
        if (Camera.main == null)
            return Enumerable.Empty<Collider>();
        return Host.LiveObjects().Where(_g => _g.activeInHierarchy).Select(_g => _g.collider).Where(_c => _c != null);
    }

    static Vector2 GuiPoint(Collider _collider)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(_collider.bounds.center);
        return new Vector2(p.x, Screen.height - p.y);
    }

    static IEnumerable<string> Show()
    {
        GameObject core = GameObject.Find("Core");
        BaseGameScreen screen = core == null ? null : core.GetComponent<BaseGameScreen>();
        yield return "screen: " + (screen == null ? "none" : screen.GetType().Name);
        foreach (Drawing d in Host.Drawn)
            yield return string.Format(CultureInfo.InvariantCulture, "  {0} {1} ({2:0},{3:0},{4:0},{5:0}) {6}", d.Object, d.Kind, d.Rect.x, d.Rect.y, d.Rect.width, d.Rect.height, d.Content);
        foreach (Collider c in Solids())
        {
            Vector2 p = GuiPoint(c);
            yield return string.Format(CultureInfo.InvariantCulture, "  3D {0} at ({1:0},{2:0})", c.name, p.x, p.y);
        }
    }
}
