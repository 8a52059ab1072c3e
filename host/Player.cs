// The engine's part: builds each scene the game loads as the plainest set of objects it looks up,
// runs the frame loop at a fixed step and carries out typed commands (tap, drag, key, wait, screen).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps one set of printed exception texts per instance; everything else it touches (objects,
/// clocks, input, the pending level) is static engine state, which the constructor resets and
/// LoadScene and Frame change.
/// </summary>
public class Player
{
    /// <summary>
    /// Wait turns seconds into frames by rounding seconds / Step, so 1 s gives 30 frames, 0.5 s
    /// gives 15, and a tap's 6 * Step hold is 6 frames.
    /// </summary>
    public const float Step = 1f / 30f;
    /// <summary>The first scene: a splash that leads to EQLogo, whose splash leads to ChooseSide.</summary>
    public const string FirstScene = "StudioLogo";

    /// <summary>
    /// LoadScene looks up the stage class names from StagesOf in this assembly by full type name.
    /// </summary>
    private static readonly Assembly ms_game = typeof(Game).Assembly;
    /// <summary>
    /// Call prints each distinct exception text (type, message and stack trace) only once for the
    /// life of this Player.
    /// </summary>
    private readonly HashSet<string> m_shownErrors = new HashSet<string>();

    /// <summary>Texture2D[] and Camera[] fields: the length of the enum that indexes them.</summary>
    private static readonly Dictionary<string, int> ms_arrayLengths = new Dictionary<string, int>
    {
        { "m_texAllResources", 4 }, { "m_texAllEnchantments", 8 }, { "m_texAllWarriorTextures", 24 },
        { "m_texAllGUIPics", 7 }, { "m_texAllMarketplaceItems", 32 }, { "m_texAllMarketplacePriceTags", 4 },
        { "m_texTutorialHighlights", 3 }, { "m_texProjectileTails", 4 }, { "m_texAllDifficultyPics", 10 },
        { "m_texCurrencyPics", 6 }, { "m_texBattleDescriptionPanelPics", 17 }, { "m_texHonoursPanelPics", 8 },
        { "m_texMsgBoxPics", 3 }, { "m_texMessageBoxPics", 3 }, { "m_texBattleMarkerPics", 4 },
        { "m_texSmallUpgradeIcons", 12 }, { "m_texBigUpgradeIcons", 60 }, { "m_cameraObjects", 32 },
        { "m_prfbOtherObjects", 0 },
    };

    /// <summary>GameObject[] prefab fields: the enum whose names (and order) the prefabs take.</summary>
    private static readonly Dictionary<string, Type> ms_prefabEnums = new Dictionary<string, Type>
    {
        { "m_prfbOrderLevelObjs", typeof(EOrderLevelObjModels) },
        { "m_prfbChaosLevelObjs", typeof(EChaosLevelObjModels) },
        { "m_prfbTowerProjectiles", typeof(EProjectile) },
    };

    /// <summary>Texture2D[] fields indexed by a side's own enum: (Order enum, Chaos enum); the
    /// placeholders take its names, so the screen listing says which item or button a sprite is.</summary>
    private static readonly Dictionary<string, (Type order, Type chaos)> ms_sideEnums = new Dictionary<string, (Type, Type)>
    {
        { "m_texAllMarketplaceItems", (typeof(EMarketplaceOrderItemPic), typeof(EMarketplaceChaosItemPic)) },
        { "m_texAllMarketplacePriceTags", (typeof(EMarketplaceOrderPriceTagPic), typeof(EMarketplaceChaosPriceTagPic)) },
        { "m_texAllGUIPics", (typeof(EOrderGameplayGUIPics), typeof(EChaosGameplayGUIPics)) },
    };

    /// <summary>Placeholder sizes by a part of the field name; the first match wins.</summary>
    private static readonly (string part, int w, int h)[] ms_textureSizes =
    {
        ("PureWhite", 8, 8), ("Font", 256, 256), ("Frame", 128, 128), ("Background", 800, 480),
        ("Page", 800, 480), ("CampaignPanel", 400, 360), ("TextBox", 320, 128), ("Narrator", 128, 128), ("Btn", 128, 64),
    };

    /// <summary>
    /// FillInspectorFields fills arrays only when their element type is listed here; for a single
    /// field, Placeholder returns null for any other type and the field is left as it is.
    /// </summary>
    private static readonly Type[] ms_placeholderTypes =
        { typeof(Texture2D), typeof(AudioClip), typeof(Material), typeof(Mesh), typeof(TextAsset), typeof(Camera), typeof(GameObject) };

    /// <summary>
    /// Resets the static engine state so a new Player starts from nothing: no objects, no pending
    /// level, zeroed clocks, normal time scale and the button released.
    /// </summary>
    public Player()
    {
        // Destroys from a snapshot so the enumeration does not run over the collection being
        // destroyed.
        foreach (GameObject go in GameObject.All.ToArray())
            Object.Destroy(go);
        Application.LevelToLoad = null;
        Time.time = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = Time.deltaTime = 0f;
        Time.timeScale = 1f;
        Input.MouseButton0 = false;
        Input.EndFrame();
    }

    /// <summary>
    /// Looked up by name on each use, so it is null before the first scene is built; callers use ?.
    /// on it.
    /// </summary>
    public Game Game { get { return GameObject.Find("Game")?.GetComponent<Game>(); } }
    public string SceneName { get { return Application.loadedLevelName; } }
    public string StageName
    {
        get
        {
            // Gives "-" when there is no game, no stage manager or no current stage.
            Stage stage = Game?.StageManager?.StageCurrent;
            return stage != null ? stage.name : "-";
        }
    }
    /// <summary>
    /// Do ends every reply with this line, and Program prints it once at start.
    /// </summary>
    public string Status { get { return "scene: " + SceneName + "  stage: " + StageName; } }

    // ---------------------------------------------------------------- scenes

    private static bool IsBattle(string scene)
    {
        // Any scene whose name starts with one of these prefixes counts as a battle, whatever its
        // side or map.
        return scene.StartsWith("QuickDuel") || scene.StartsWith("Story") || scene.StartsWith("Tutorial");
    }

    /// <summary>The stage objects of a scene: (object name, class name), first the one it opens with.</summary>
    private static (string name, string type)[] StagesOf(string scene, string side)
    {
        // A scene name not matched here gives null. Names that take a side must carry it, so with
        // side "Chaos" only "MainMenuChaos" matches, and a plain "MainMenu" would get side "Order"
        // and match nothing.
        if (scene == FirstScene || scene == "EQLogo")
            return new[] { (scene, "SplashScreen") };
        if (scene == "ChooseSide" || scene == "BuyPremium")
            return new[] { (scene, scene) };
        if (scene == "MainMenu" + side)
            return new[] { ("MainMenu" + side, "MainMenu"), ("Options" + side, "Options"),
                           ("MapSelect" + side, "MapSelect"), ("DifficultySelect" + side, "DifficultySelect") };
        if (IsBattle(scene))
            return new[] { ("Gameplay" + side, "Battle") };
        // The EndGame scene also holds Story and LoadingHelp, because EndGame's continue action
        // switches to the Story stage without loading a scene.
        if (scene == "EndGame" + side)
            return new[] { ("EndGame" + side, "EndGame"), ("Story", "Story"), ("LoadingHelp", "LoadingHelp") };
        if (scene == "CampaignMap" + side)
            return new[] { ("CampaignMap" + side, "CampaignMap"), ("Shop", "Shop") };
        return null;
    }

    /// <summary>Destroys every object not kept on load and builds the named scene.</summary>
    public void LoadScene(string scene)
    {
        // Cleared first, so a level requested while this scene is built is a new request and not
        // this one again.
        Application.LevelToLoad = null;
        // The side comes from the name alone: any name containing "Chaos" is Chaos, and every
        // other name, including side-less ones such as ChooseSide, is Order.
        string side = scene.Contains("Chaos") ? "Chaos" : "Order";
        var stages = StagesOf(scene, side);
        // An unknown scene is logged and nothing is destroyed, so the current scene stays.
        if (stages == null)
        {
            Debug.LogError("Level '" + scene + "' could not be loaded: the host does not build it");
            return;
        }
        // Keeps objects marked KeptOnLoad and their direct children; a deeper descendant is kept
        // only if its own parent is marked.
        foreach (GameObject go in GameObject.All.ToArray())
            if (!go.KeptOnLoad && (go.transform.parent == null || !go.transform.parent.gameObject.KeptOnLoad))
                Object.Destroy(go);
        // The name and the clock are set before any stage is added, so stages built below already
        // see the new scene.
        Application.loadedLevelName = scene;
        Time.timeSinceLevelLoad = 0f;

        // Frame calls OnPostRender on the GameplayCam and GUICam added here once they have
        // started.
        var game = new GameObject("Game");
        game.AddComponent<Game>();
        game.AddComponent<Camera>().orthographic = true;
        game.AddComponent<GUICam>();
        game.AddComponent<GameplayCam>();
        // The scene opens with its first stage (a scene started on its own opens there too).
        new GameObject("NewSharedState").AddComponent<SharedState>().m_nextStageName = stages[0].name;

        foreach (var (name, typeName) in stages)
        {
            // A missing class skips only that stage; the rest are still built.
            Type type = ms_game.GetType(typeName);
            if (type == null)
            {
                Debug.LogError("Stage class " + typeName + " is not in the game: " + name + " left out");
                continue;
            }
            var go = new GameObject(name) { tag = "Stage" };
            Stage stage = (Stage)go.AddComponent(type);
            if (stage is SplashScreen splash)
            {
                splash.m_type = SplashScreen.EType.OnlyFadeIn;
                // StudioLogo leads to EQLogo and EQLogo leads to ChooseSide; the splash texture is
                // looked up as "Splash/" plus the scene name.
                splash.m_strLevelName = splash.m_strStageName = scene == FirstScene ? "EQLogo" : "ChooseSide";
                splash.m_strSplashScreenTexName = "Splash/" + scene;
                // This initialisation flag is set only on the first scene.
                splash.m_initAdMobAndPayPal = scene == FirstScene;
            }
            // Only Order battles that are not quick duels set the flag, and only names ending in
            // Map0 or Map1 set it true; Chaos battles and quick duels keep the default.
            if (stage is Gameplay gameplay && side == "Order" && !scene.StartsWith("QuickDuel"))
                gameplay.m_bTutorial = scene.EndsWith("Map0") || scene.EndsWith("Map1");
            // Runs after the splash and tutorial settings and fills only fields that are still
            // null or empty.
            FillInspectorFields(stage, side);
        }

        if (scene.StartsWith("MainMenu"))
        {
            Add(new GameObject("Main Camera") { tag = "MainCamera" }, typeof(Camera));
            Add(new GameObject("GUI Camera"), typeof(Camera));
            Add(new GameObject("Directional Light"), typeof(Light));
        }
        // The campaign map gets the same battle map, built with bQuickGame false, which the block
        // below adds to.
        if (IsBattle(scene) || scene.StartsWith("CampaignMap"))
            BuildBattleMap(scene.StartsWith("QuickDuel"));
        if (scene.StartsWith("CampaignMap"))
        {
            // The shop shows enchantments on an Order castle, cottage and guard tower.
            LevelObj("Cottage", ELevelObj.Cottage, ESide.Order, new Vector3(-30, 0, 20));
            LevelObj("GuardTower", ELevelObj.GuardTower, ESide.Order, new Vector3(-30, 0, -20));
        }
    }

    /// <summary>
    /// Adds the component types in the given order and returns the same object, so it can be
    /// created and filled in one expression.
    /// </summary>
    private static GameObject Add(GameObject go, params Type[] components)
    {
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>One small map: a castle and a main camp, three building places a side, cameras,
    /// particles, marketplaces and initial settings.</summary>
    private static void BuildBattleMap(bool bQuickGame)
    {
        // A camera at height 40, 40 back, looking at the origin gives a 45-degree view down onto
        // the field's centre.
        GameObject camera = Add(new GameObject("Main Camera") { tag = "MainCamera" }, typeof(Camera));
        camera.transform.position = new Vector3(0, 40, -40);
        camera.transform.LookAt(Vector3.zero);
        Add(new GameObject("Directional Light"), typeof(Light));
        Add(new GameObject("Souls"), typeof(ParticleSystem));
        Add(new GameObject("SpellGlowParticles"), typeof(ParticleSystem));

        // Every value from 0 to MAX - 1, cast from its int.
        EMarketplaceItem[] allItems = Enumerable.Range(0, (int)EMarketplaceItem.MAX).Select(i => (EMarketplaceItem)i).ToArray();
        // Each marketplace gets its own copy, so a change to one list leaves the other unchanged.
        foreach (string name in new[] { "Marketplace", "PlayerMarketplace" })
            new GameObject(name).AddComponent<ValidMarketplaceItems>().m_validItemsArray = (EMarketplaceItem[])allItems.Clone();

        var settings = new GameObject("InitialSettings");
        settings.AddComponent<InitialSettings>();
        // A quick game gets two InitialSettings components, the first with difficulty 0 and the
        // second with 1; any other battle map gets a single one with its default values.
        if (bQuickGame)
        {
            settings.GetComponent<InitialSettings>().m_difficulty = 0f;
            settings.AddComponent<InitialSettings>().m_difficulty = 1f;
        }

        // Unity's y is up: a ground position (x, y) is given as (x, 0, y). The places lie between
        // the main buildings, on the ground the opening camera shows above the marketplace.
        LevelObj("Castle", ELevelObj.Castle, ESide.Order, new Vector3(-20, 0, 0));
        LevelObj("MainCamp", ELevelObj.MainCamp, ESide.Chaos, new Vector3(20, 0, 0));
        // The places lie at z = 8, 1 and -6: Order places at x = -12, Chaos places at x = 12.
        for (int i = 0; i < 3; i++)
        {
            LevelObj("OrderPlace" + i, ELevelObj.BuildingPlace, ESide.Order, new Vector3(-12, 0, 8 - i * 7));
            LevelObj("ChaosPlace" + i, ELevelObj.BuildingPlace, ESide.Chaos, new Vector3(12, 0, 8 - i * 7));
        }
    }

    /// <summary>
    /// Building places are not destructable and every other kind is; the level defaults to 1 and
    /// the tag defaults to LevelObj.
    /// </summary>
    private static GameObject LevelObj(string name, ELevelObj kind, ESide side, Vector3 position, int level = 1, string tag = "LevelObj")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        go.AddComponent<MeshRenderer>();
        LevelObjData data = go.AddComponent<LevelObjData>();
        data.m_levelObj = kind;
        data.m_side = side;
        data.m_level = level;
        data.m_destructable = kind != ELevelObj.BuildingPlace;
        return go;
    }

    // ---------------------------------------------------------------- inspector placeholders

    /// <summary>Gives every public field the game leaves null a blank placeholder of its type.</summary>
    private static void FillInspectorFields(MonoBehaviour behaviour, string sceneSide)
    {
        // Public instance fields only, inherited public fields included; private and static fields
        // are never filled.
        foreach (FieldInfo f in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            object value = f.GetValue(behaviour);
            // A non-null value is kept, except an empty array, which is refilled like a null one.
            if (value != null && !(value is Array a && a.Length == 0))
                continue;
            Type t = f.FieldType;
            // Prefab sides come from the field name; the scene side only chooses between the side
            // enums below.
            string side = f.Name.Contains("Chaos") ? "Chaos" : "Order";
            if (t.IsArray && ms_placeholderTypes.Contains(t.GetElementType()))
            {
                // An entry in ms_sideEnums overrides both a prefab enum and a length in
                // ms_arrayLengths, so m_texAllMarketplaceItems takes its size from the side's enum
                // and not from the 32.
                Type e = ms_prefabEnums.GetValueOrDefault(f.Name);
                if (ms_sideEnums.TryGetValue(f.Name, out var sideEnums))
                    e = sceneSide == "Chaos" ? sideEnums.chaos : sideEnums.order;
                // Enum names without "Unknown", or else the field name plus an index:
                // m_texAllResources gets m_texAllResources0 to m_texAllResources3,
                // m_prfbOtherObjects gets an empty array, and an unlisted field gets 4 entries.
                string[] names = e != null
                    ? Enum.GetNames(e).Where(n => n != "Unknown").ToArray()
                    : Enumerable.Range(0, ms_arrayLengths.TryGetValue(f.Name, out int n) ? n : 4).Select(i => f.Name + i).ToArray();
                Array array = Array.CreateInstance(t.GetElementType(), names.Length);
                for (int i = 0; i < names.Length; i++)
                    array.SetValue(Placeholder(t.GetElementType(), names[i], side), i);
                f.SetValue(behaviour, array);
            }
            else if (!t.IsArray)
            {
                // A null placeholder (an unlisted type, or a resource that fails to load) leaves
                // the field null.
                object placeholder = Placeholder(t, f.Name, side);
                if (placeholder != null)
                    f.SetValue(behaviour, placeholder);
            }
        }
    }

    private static object Placeholder(Type t, string name, string side)
    {
        if (t == typeof(Texture2D))
        {
            // Uses the first listed part the name contains, so m_texBtnMainMenu is 128x64 and
            // m_texBackground is 800x480. A name matching none gets the default tuple, whose zero
            // width and height become 64x64.
            var size = ms_textureSizes.FirstOrDefault(s => name.Contains(s.part));
            return Texture2D.Placeholder(name, size.w > 0 ? size.w : 64, size.h > 0 ? size.h : 64);
        }
        if (t == typeof(AudioClip))
            return new AudioClip { name = name };
        if (t == typeof(Material))
            return new Material(Shader.Find("Diffuse")) { name = name };
        if (t == typeof(Mesh))
            return new Mesh { name = name };
        // Every TextAsset field gets the same font resource, whatever its name.
        if (t == typeof(TextAsset))
            return Resources.Load("Fonts/Font");
        if (t == typeof(Camera))
            return new GameObject(name).AddComponent<Camera>();
        // Only the field-name prefix is stripped; elements named from an enum pass through
        // unchanged.
        if (t == typeof(GameObject))
            return Prefab(name.Replace("m_prfb", ""), side);
        return null;
    }

    /// <summary>A prefab: level objects carry LevelObjData, warriors a skinned mesh and animations.</summary>
    private static GameObject Prefab(string name, string side)
    {
        // A name ending in "_Level2" gives level 2 with the part before it as the kind name, and a
        // name without the suffix gives level 1; a suffix that is not a number makes int.Parse
        // throw.
        string[] parts = name.Split("_Level");
        // A side-specific building place name such as "BuildingPlaceChaos" maps to the
        // BuildingPlace kind.
        string kindName = parts[0].Replace("BuildingPlace" + side, "BuildingPlace");
        if (Enum.TryParse(kindName, out ELevelObj kind))
        {
            // Prefab level objects are tagged Untagged, unlike the map objects BuildBattleMap tags
            // LevelObj.
            GameObject levelObj = LevelObj(name, kind, side == "Chaos" ? ESide.Chaos : ESide.Order, Vector3.zero,
                                           parts.Length > 1 ? int.Parse(parts[1]) : 1, "Untagged");
            // A sold or destroyed building leaves its side's building place behind.
            if (kind != ELevelObj.BuildingPlace && kind != ELevelObj.Castle && kind != ELevelObj.MainCamp)
                levelObj.GetComponent<LevelObjData>().m_prfbReplaceOnDestruction = Prefab("BuildingPlace" + side, side);
            return levelObj;
        }
        var go = new GameObject(name);
        // A warrior name gets an Animation and a child "Mesh" whose skinned renderer uses its own
        // transform as its only bone; any other name gets a plain MeshRenderer.
        if (Enum.TryParse(name, out EWarrior _))
        {
            go.AddComponent<Animation>();
            var mesh = new GameObject("Mesh");
            mesh.AddComponent<SkinnedMeshRenderer>().bones = new[] { mesh.transform };
            mesh.transform.parent = go.transform;
        }
        else
            go.AddComponent<MeshRenderer>();
        return go;
    }

    // ---------------------------------------------------------------- frames

    /// <summary>One frame: time, Start for new behaviours, Update, the render callbacks, then a
    /// pending level load.</summary>
    public void Frame()
    {
        // Time moves on by one fixed step before any behaviour runs.
        Time.Advance(Step);
        // The behaviour list is taken once, from active objects. Objects created during Start or
        // Update are not in it, so they start in the next frame.
        MonoBehaviour[] behaviours = GameObject.All.ToArray()
            .Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<MonoBehaviour>()).ToArray();
        foreach (MonoBehaviour b in behaviours)
        {
            if (b != null && b.enabled && !b.Started)
            {
                // Marked as started before the call, so an exception in Start does not make it run
                // again.
                b.Started = true;
                Call(b, "Start");
            }
        }
        foreach (MonoBehaviour b in behaviours)
        {
            // Activity is checked again because a Start or an earlier Update in this frame may
            // have turned the object off.
            if (b != null && b.enabled && b.Started && b.gameObject.activeInHierarchy)
                Call(b, "Update");
        }
        // All GameplayCam calls come before all GUICam calls, from a fresh snapshot, and only for
        // behaviours that have started.
        foreach (Type camType in new[] { typeof(GameplayCam), typeof(GUICam) })
            foreach (GameObject go in GameObject.All.ToArray())
                foreach (Component c in go.GetComponents<MonoBehaviour>().Where(m => camType.IsInstanceOfType(m) && m.Started))
                    Call(c, "OnPostRender");
        // The pending load runs after the input frame ends, so the next Frame runs in the new
        // scene and its behaviours start there.
        Input.EndFrame();
        if (Application.LevelToLoad != null)
            LoadScene(Application.LevelToLoad);
    }

    /// <summary>Calls a message method (Start, Update, ...) if the behaviour has one; an exception is
    /// printed, as the engine does, and the frame goes on.</summary>
    private void Call(Component target, string method)
    {
        MethodInfo m = null;
        // Searches from the most derived class up to, but not including, MonoBehaviour for a
        // parameterless method of any visibility; if none is found, nothing is called.
        for (Type t = target.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        try
        {
            m?.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            // Only exceptions thrown inside the invoked method arrive wrapped here; the inner
            // exception's text is what gets printed once.
            string text = e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace;
            if (m_shownErrors.Add(text))
                Console.WriteLine("Exception in " + target.GetType().Name + "." + method + ": " + text);
        }
    }

    public void Wait(float seconds)
    {
        // Rounds to whole frames: 0.01 s runs none and a negative time runs none.
        for (int i = Mathf.RoundToInt(seconds / Step); i > 0; i--)
            Frame();
    }

    /// <summary>Moves the pointer to (x, y) from the top-left of the screen.</summary>
    private static void Pointer(float x, float y, bool down)
    {
        // Commands count y down from the top, the input counts up from the bottom: y 0 on a
        // 480-pixel screen becomes 480.
        Input.mousePosition = new Vector3(x, Screen.height - y, 0);
        Input.MouseButton0 = down;
    }

    // ---------------------------------------------------------------- commands

    /// <summary>Carries out one typed command and returns what it prints, ending with the scene and
    /// the stage.</summary>
    public string Do(string command)
    {
        // An empty command leaves no word, so w[0] throws IndexOutOfRangeException and is reported
        // below as a bad command.
        string[] w = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsed with the invariant culture, so "0.5" means one half whatever the machine's
        // locale.
        float F(int i) { return float.Parse(w[i], CultureInfo.InvariantCulture); }
        var output = new StringBuilder();
        try
        {
            switch (w[0])
            {
                case "wait":
                    Wait(F(1));
                    break;
                case "tap":
                    Pointer(F(1), F(2), true);
                    // The button is held for 6 frames (0.2 s); the frame after the release lets
                    // the game see the button go up.
                    Wait(6 * Step);
                    Pointer(F(1), F(2), false);
                    Frame();
                    break;
                case "drag":
                    float x2 = F(3), y2 = F(4); // read first: a bad command must not leave the pointer down
                    Pointer(F(1), F(2), true);
                    Wait(2 * Step);
                    // Ten even steps: dragging from 100,100 to 200,100 passes x = 110, 120 and so
                    // on up to 200.
                    for (int i = 1; i <= 10; i++)
                    {
                        Pointer(F(1) + (x2 - F(1)) * i / 10, F(2) + (y2 - F(2)) * i / 10, true);
                        Frame();
                    }
                    Pointer(x2, y2, false);
                    Frame();
                    break;
                case "key":
                    // Key names are matched case-insensitively; an unknown name throws
                    // ArgumentException, which is reported as a bad command.
                    Input.PressKey(Enum.Parse<KeyCode>(w[1], true));
                    Frame();
                    break;
                // Program stops on "quit" before calling Do, so here it only prints the status.
                case "quit":
                    break;
                case "screen":
                    output.Append(ScreenText());
                    break;
                default:
                    output.AppendLine("commands: wait SECONDS | tap X Y | drag X1 Y1 X2 Y2 | key NAME | screen | quit");
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            output.AppendLine("bad command: " + command.Trim());
        }
        // Every reply ends with the status, a bad command and the help text included.
        output.AppendLine(Status);
        return output.ToString();
    }

    /// <summary>What the screen shows, from the list the game renders: each visible text, sprite
    /// and plain rectangle (fades, bars), lowest first, with its left, top, width and height in
    /// pixels from the top-left.</summary>
    public string ScreenText()
    {
        var output = new StringBuilder();
        World world = Game?.World;
        // Gives an empty text when there is no world or no current stage.
        if (world == null || Game.StageManager.StageCurrent == null)
            return output.ToString();
        if (world.LevelObjs != null && world.ActiveCamera != null)
        {
            // The buildings and warriors on the field (models, not sprites): where their ground
            // centre shows.
            var models = world.LevelObjs.ListAll.Select(m => ("building " + m.LevelObj + " " + m.Side + " level " + m.Soul.Level, (Model)m))
                .Concat(world.Warriors.ListAll.Select(m => ("warrior " + m.Warrior + " " + m.Side, (Model)m)));
            foreach (var (what, m) in models.ToList())
            {
                // A model is listed only when it is in front of the camera (z > 0) and its point
                // falls inside the screen.
                Vector3 p = world.ActiveCamera.GetWorldToScreen(m.Position).Value;
                if (p.z > 0 && p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height)
                    output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} health {1}  at {2},{3}",
                        what, (int)m.HealthNow, (int)p.x, (int)p.y));
            }
        }
        // Sorted by Depth, lowest first; OrderBy keeps the list order for equal depths.
        foreach (Entity2D e in world.AllRenderableEntities2DList.OrderBy(e => e.Depth).ToList())
        {
            float w = e.Width * e.Scale, h = e.Height * e.Scale;
            // The box is found from the centre and the scaled size: width 128 at scale 0.5 with
            // centre x 400 gives w 64 and x 368.
            float x = e.CenterPos.x - w / 2, y = e.CenterPos.y - h / 2;
            // Entries that are fully transparent or wholly off screen are skipped; partly visible
            // ones are still listed.
            if (e.Alpha <= 0 || x + w < 0 || y + h < 0 || x >= Screen.width || y >= Screen.height)
                continue;
            string what;
            if (e is Text text)
            {
                // Blank texts are skipped, and newlines are escaped so each entry stays on one
                // line.
                if (text.Value.Trim().Length == 0)
                    continue;
                what = "text \"" + text.Value.Replace("\n", "\\n") + "\"";
            }
            else if (e is Sprite2D sprite)
                what = "sprite " + (sprite.Texture == null ? "(none)" : sprite.Texture.name.Length == 0 ? "(unnamed)" : sprite.Texture.name);
            else
                what = string.Format(CultureInfo.InvariantCulture, "rect alpha {0:0.##}", e.Alpha);
            // Position and size are rounded to the nearest pixel.
            output.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}  {1},{2} {3}x{4}", what, (int)MathF.Round(x), (int)MathF.Round(y), (int)MathF.Round(w), (int)MathF.Round(h)));
        }
        return output.ToString();
    }
}
