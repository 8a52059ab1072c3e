/*
 * Acts as the per-scene root behaviour of the game. On Start it adopts or creates the SharedState
 * and audio sources that persist across scene loads, builds a StageManager, and builds one
 * TextureManager per object tagged Stage. On the first Update it switches to the stage named by
 * SharedState.NextStageName. Each later frame it updates the stylus, maps Escape to per-stage back
 * actions and drives the StageManager, while render callbacks draw particles and the atlas GUI for
 * the current stage. On Android, JNI helpers reach the game's Java activity to mirror SharedState
 * into Java storage, read the device id and version, and trigger ads and payment; small HTTP GETs
 * report usage to a stats server.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Persisted settings and progress, set in FindOrCreateSharedState from the SharedState object
    /// that survives scene loads; most members below assume Start has already run.
    /// </summary>
    private SharedState m_sharedState;

    protected StageManager m_stageManager;
    protected World m_world;
    protected AudioSource m_musicSource;
    protected AudioSource m_soundSource;

    /// <summary>
    /// Static so the pending stats-server reply outlives this scene's Game instance;
    /// UpdateGameVersion reads its text once the request is done.
    /// </summary>
    private static WWW ms_mainServerNotification;
    /// <summary>
    /// Holds the latest game-data submission; each new submission replaces the previous reference.
    /// </summary>
    private static WWW ms_submittedData;

    /// <summary>
    /// True at start and again after every stage switch, so Update skips StageManager.Update for
    /// exactly one frame.
    /// </summary>
    private bool m_bIgnoreFirstUpdate = true;

    protected Stylus m_stylus = new Stylus();

    /// <summary>
    /// Static, so the scene name stored through LastGameplaySceneName survives loading another
    /// scene and the new Game instance that scene brings.
    /// </summary>
    protected static string m_strFirstSceneName = string.Empty;

    /// <summary>
    /// One texture manager per Stage found in the scene, filled in Start; OnGUIRender and
    /// FindTextureManager look stages up here, and the Dictionary indexer throws
    /// KeyNotFoundException for a stage that was not tagged Stage when Start ran.
    /// </summary>
    protected Dictionary<Stage, TextureManager> m_allTextureAtlasManagers = new Dictionary<Stage, TextureManager>();

    protected GUIRenderer m_atlasRenderer = new GUIRenderer();

    /// <summary>
    /// Starts true so the first Update switches to the stage named in SharedState.NextStageName;
    /// Update then clears it.
    /// </summary>
    protected bool m_bSwitchToNextState = true;

    /// <summary>
    /// Static counter for screenshot file names, so numbering continues across scene loads:
    /// Screenshot1.png, then Screenshot2.png.
    /// </summary>
    protected static int sm_nScreenshot = 1;

    public SharedState SharedState
    {
        set
        {
            m_sharedState = value;
        }

        get
        {
            return m_sharedState;
        }
    }

    public StageManager StageManager
    {
        get
        {
            return m_stageManager;
        }
    }

    public World World
    {
      get
      {
        return m_world;
      }
    }

    /// <summary>
    /// Replaces the world with a fresh one; each manager is given the new world and 100, and
    /// AllocateMax runs on it right after it is assigned, before the next manager is made.
    /// </summary>
    public void ResetWorld()
    {
        m_world = new World();
        m_world.Rectangles = new WorldRectangle2DManager(m_world, 100);
        m_world.Rectangles.AllocateMax();
        m_world.Sprites = new WorldSprite2DManager(m_world, 100);
        m_world.Sprites.AllocateMax();
        m_world.Texts = new WorldTextManager(m_world, 100);
        m_world.Texts.AllocateMax();
    }

    public Stylus Stylus
    {
        get
        {
            return m_stylus;
        }
    }

    public string LastGameplaySceneName
    {
        get
        {
            return m_strFirstSceneName;
        }

        set
        {
            m_strFirstSceneName = value;
        }
    }

    public TextureManager FindTextureManager(Stage stage)
    {
      return m_allTextureAtlasManagers[stage];
    }

    public GUIRenderer AtlasRenderer
    {
      get
      {
        return m_atlasRenderer;
      }
    }

    public AudioSource MusicSource
    {
        get
        {
          return m_musicSource;
        }
    }

    public AudioSource SoundSource
    {
        get
        {
            return m_soundSource;
        }
    }

    /// <summary>
    /// Calls a no-argument void method on the current Unity activity. Does nothing off Android, and
    /// nothing when the current activity is not an instance of the game's own activity class, so
    /// callers in the editor see no error.
    /// </summary>
    protected void CallVoidAndroidJavaMethod(string strMethodName)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Binds the calling thread to the JVM so the JNI calls below can run from it.
            AndroidJNI.AttachCurrentThread();

            // Fetches the running activity through UnityPlayer's static currentActivity field.
            IntPtr unityActivityClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
            IntPtr unityActivityFieldID = AndroidJNI.GetStaticFieldID(unityActivityClass, "currentActivity", "Landroid/app/Activity;");
            IntPtr unityActivity = AndroidJNI.GetStaticObjectField(unityActivityClass, unityActivityFieldID);

            IntPtr equilibriumActivityClass = AndroidJNI.FindClass("com/MilaZo/Equilibrium/EquilibriumActivity");
            // The "()V" signature matches only a Java method with no parameters and no return
            // value.
            IntPtr equilibriumActivityMethodID = AndroidJNI.GetMethodID(equilibriumActivityClass, strMethodName, "()V");

            if (AndroidJNI.IsInstanceOf(unityActivity, equilibriumActivityClass))
            {
                jvalue[] args = new jvalue[1];
                AndroidJNI.CallVoidMethod(unityActivity, equilibriumActivityMethodID, args);
            }

        }
    }

    /// <summary>
    /// Same lookup as CallVoidAndroidJavaMethod, but for a void Java method taking one String; the
    /// signature is built from the argument array, so it becomes (Ljava/lang/String;)V.
    /// </summary>
    protected void CallVoidAndroidJavaMethodWithOneString(string strMethodName, string str)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJNI.AttachCurrentThread();

            IntPtr unityActivityClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
            IntPtr unityActivityFieldID = AndroidJNI.GetStaticFieldID(unityActivityClass, "currentActivity", "Landroid/app/Activity;");
            IntPtr unityActivity = AndroidJNI.GetStaticObjectField(unityActivityClass, unityActivityFieldID);

            IntPtr equilibriumActivityClass = AndroidJNI.FindClass("com/MilaZo/Equilibrium/EquilibriumActivity");

            string[] param1 = new string[] { str };
            jvalue[] args = AndroidJNIHelper.CreateJNIArgArray(param1);

            IntPtr equilibriumActivityMethodID = AndroidJNIHelper.GetMethodID(equilibriumActivityClass, strMethodName, param1, false);

            if (AndroidJNI.IsInstanceOf(unityActivity, equilibriumActivityClass))
            {
                AndroidJNI.CallVoidMethod(unityActivity, equilibriumActivityMethodID, args);
            }
        }
    }

    /// <summary>
    /// Calls a Java method taking one String and returning a String; the generic GetMethodID adds
    /// the String return type to the signature. Returns an empty string off Android or when the
    /// activity is not the game's class.
    /// </summary>
    protected string CallStringAndroidJavaMethodWithOneString(string strMethodName, string str)
    {
        string result = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJNI.AttachCurrentThread();

            IntPtr unityActivityClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
            IntPtr unityActivityFieldID = AndroidJNI.GetStaticFieldID(unityActivityClass, "currentActivity", "Landroid/app/Activity;");
            IntPtr unityActivity = AndroidJNI.GetStaticObjectField(unityActivityClass, unityActivityFieldID);

            IntPtr equilibriumActivityClass = AndroidJNI.FindClass("com/MilaZo/Equilibrium/EquilibriumActivity");

            string[] params1 = new string[] { str };
            jvalue[] args = AndroidJNIHelper.CreateJNIArgArray(params1);

            IntPtr equilibriumActivityMethodID = AndroidJNIHelper.GetMethodID<string>(equilibriumActivityClass, strMethodName, params1, false);


            if (AndroidJNI.IsInstanceOf(unityActivity, equilibriumActivityClass))
            {
                result = AndroidJNI.CallStringMethod(unityActivity, equilibriumActivityMethodID, args);
            }
        }

        return result;
    }

    /// <summary>
    /// Two-String variant used by SetSharedState to pass a key and its value; the built signature
    /// is (Ljava/lang/String;Ljava/lang/String;)V.
    /// </summary>
    protected void CallVoidAndroidJavaMethodWithTwoStrings(string strMethodName, string str1, string str2)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJNI.AttachCurrentThread();

            IntPtr unityActivityClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
            IntPtr unityActivityFieldID = AndroidJNI.GetStaticFieldID(unityActivityClass, "currentActivity", "Landroid/app/Activity;");
            IntPtr unityActivity = AndroidJNI.GetStaticObjectField(unityActivityClass, unityActivityFieldID);

            IntPtr equilibriumActivityClass = AndroidJNI.FindClass("com/MilaZo/Equilibrium/EquilibriumActivity");

            string[] params2 = new string[] { str1, str2 };
            jvalue[] args = AndroidJNIHelper.CreateJNIArgArray(params2);

            IntPtr equilibriumActivityMethodID = AndroidJNIHelper.GetMethodID(equilibriumActivityClass, strMethodName, params2, false);

            if (AndroidJNI.IsInstanceOf(unityActivity, equilibriumActivityClass))
            {
                AndroidJNI.CallVoidMethod(unityActivity, equilibriumActivityMethodID, args);
            }
        }
    }

    /// <summary>
    /// Returns the String result of a no-argument Java method, or an empty string off Android;
    /// GetAndroidDeviceUID and UpdateGameVersion rely on this fallback.
    /// </summary>
    protected string CallStringAndroidJavaMethod(string strMethodName)
    {
        string result = string.Empty;

        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJNI.AttachCurrentThread();

            IntPtr unityActivityClass = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
            IntPtr unityActivityFieldID = AndroidJNI.GetStaticFieldID(unityActivityClass, "currentActivity", "Landroid/app/Activity;");
            IntPtr unityActivity = AndroidJNI.GetStaticObjectField(unityActivityClass, unityActivityFieldID);

            IntPtr equilibriumActivityClass = AndroidJNI.FindClass("com/MilaZo/Equilibrium/EquilibriumActivity");
            IntPtr equilibriumActivityMethodID = AndroidJNI.GetMethodID(equilibriumActivityClass, strMethodName, "()Ljava/lang/String;");


            if (AndroidJNI.IsInstanceOf(unityActivity, equilibriumActivityClass))
            {
                jvalue[] args = new jvalue[1];
                result = AndroidJNI.CallStringMethod(unityActivity, equilibriumActivityMethodID, args);
            }
        }

        return result;
    }

    /// <summary>
    /// Sends a GET carrying the device id and build version only when some network is reachable;
    /// WWW starts the request on construction, and the static reference lets UpdateGameVersion read
    /// the reply later. Off Android the device id is empty.
    /// </summary>
    public void NotifyEvvorixServer()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string strUrl =
                "http://www.stats-server.example/eq_notify.php?deviceID=" +
                GetAndroidDeviceUID() +
                "&v=" + Global.Consts.Version;

            ms_mainServerNotification = new WWW(strUrl);
        }
    }

    public void OpenMilaZoFacebookPage()
    {
        Application.OpenURL("https://www.facebook.com/example-studio");
    }

    public void OpenMilaZoTwitterPage()
    {
        Application.OpenURL("https://twitter.com/example_studio");
    }

    /// <summary>
    /// Reports the last game as one GET built from SharedState values at call time; skipped when no
    /// network is reachable.
    /// </summary>
    public void SubmitGameDataToEvvorixServer()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Enums are reduced to one letter: Chaos gives c and any other side o, QuickGame gives
            // q and any other type c, Defeat gives l and any other result w. Times are rounded to
            // whole seconds by flooring value + 0.5, so 12.5 s sends 13 and 12.4 s sends 12.
            string strUrl =
            "http://www.stats-server.example/eq_games.php?deviceID=" +
            GetAndroidDeviceUID() +
            "&side=" + (SharedState.Side == ESide.Chaos ? "c" : "o") +
            "&type=" + (SharedState.GameType == EGameType.QuickGame ? "q" : "c") +
            "&map=" + SharedState.MapNumber.ToString() +
            "&difficulty=" + SharedState.Difficulty.ToString() +
            "&mainmenu_time=" + Mathf.FloorToInt(SharedState.TotalSecondsMainMenu + 0.5f).ToString() +
            "&story_time=" + Mathf.FloorToInt(SharedState.TotalSecondsStory + 0.5f).ToString() +
            "&gameplay_time=" + Mathf.FloorToInt(SharedState.TotalSecondsPlayed + 0.5f).ToString() +
            "&buildings_lost=" + SharedState.BuildingsLost.ToString() +
            "&result=" + (SharedState.LastGame == ELastGame.Defeat ? "l" : "w");

            ms_submittedData = new WWW(strUrl);
        }
    }

    /// <summary>
    /// Splits devices by the lowest bit of the first character of the device id: '7' (code 55) is
    /// odd and returns true, '8' (code 56) returns false. With an empty id, as off Android, every
    /// device lands in the first group.
    /// </summary>
    public bool IsInFirstABTestingGroup()
    {
        bool result = true;

        string uid = GetAndroidDeviceUID();
        if (uid.Length > 0)
        {
            result = ((uid[0] & 1) == 1);
        }

        return result;
    }

    public string GetAndroidDeviceUID()
    {
        return CallStringAndroidJavaMethod("getDeviceUuid");
    }

    /// <summary>
    /// Thin wrappers that forward to same-named methods on the Java activity; off Android they do
    /// nothing.
    /// </summary>
    public void SetupAds()
    {
        CallVoidAndroidJavaMethod("SetupAds");
    }

    public void ShowAdsAtTheTop()
    {
        CallVoidAndroidJavaMethod("ShowAdsAtTheTop");
    }

    public void ShowAdsAtTheBottom()
    {
        CallVoidAndroidJavaMethod("ShowAdsAtTheBottom");
    }

    public void HideAds()
    {
        CallVoidAndroidJavaMethod("HideAds");
    }

    public void InitPayPal()
    {
        CallVoidAndroidJavaMethod("InitPayPal");
    }

    public void PayViaPayPal()
    {
        CallVoidAndroidJavaMethod("PayViaPayPal");
    }

    /// <summary>
    /// Debug builds and a Java answer of "P" count as premium; otherwise a finished stats-server
    /// reply can still upgrade, which also tells Java through SetGameVersionPremium. If the request
    /// is missing or still running, the Java answer alone decides, and a later call can pick the
    /// reply up.
    /// </summary>
    public void UpdateGameVersion()
    {
        bool bPremium = (Debug.isDebugBuild) || (CallStringAndroidJavaMethod("getGameVersion") == "P");

        if (ms_mainServerNotification != null)
        {
            if (ms_mainServerNotification.isDone)
            {
                string strMessage = ms_mainServerNotification.text;
                // Replies shorter than 8 characters are ignored; otherwise the fourth character is
                // read as a digit, so a reply with '7' there gives 7 and activates, while '3'
                // gives 3 and does not.
                if (strMessage.Length >= 8)
                {
                    int nActivationCode = strMessage[3] - '0';

                    bool bActivate = nActivationCode >= 5;
                    if (bActivate)
                    {
                        if (!bPremium)
                        {
                            SetGameVersionPremium();
                            bPremium = true;
                        }
                    }
                }
            }
        }

        SharedState.GameVersionType = bPremium ? EGameVersionType.Premium : EGameVersionType.Full;
    }

    /// <summary>
    /// Stores premium on the Java side first, then in SharedState, so both agree.
    /// </summary>
    public void SetGameVersionPremium()
    {
        CallVoidAndroidJavaMethod("setGameVersionPremium");
        SharedState.GameVersionType = EGameVersionType.Premium;
    }

    /// <summary>
    /// Parses a comma list into ints, dropping empty pieces: "3,,5" gives [3, 5] and "" gives an
    /// empty list. Any non-numeric piece makes Int32.Parse throw FormatException.
    /// </summary>
    protected List<int> StringToIntsList(string strCSV)
    {
        string [] stringArray = strCSV.Split(new Char [] {','});
        List<string> listStrings = new List<string>(stringArray);
        List<int> resultListOfInts = new List<int>();
        foreach (string str in listStrings)
        {
            if (str.Length > 0)
            {
                int n = Int32.Parse(str);
                resultListOfInts.Add(n);
            }
        }

        return resultListOfInts;
    }

    /// <summary>
    /// On Android, round-trips every persisted field: Unity's current values are pushed so Java has
    /// a value for each key, Java then overrides them from its internal file, and each key is read
    /// back and parsed into SharedState. Off Android the values stay as set in Unity.
    /// </summary>
    protected void SyncSharedState()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            SetSharedState(); // Write the defaults from Unity to the java world
            CallVoidAndroidJavaMethod("overrideSharedDataFromInternalFile");
            SharedState.MusicVolume = float.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "MusicVolume"));
            SharedState.SoundVolume = float.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "SoundVolume"));
            SharedState.Brightness = float.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "Brightness"));
            SharedState.ChaosQuickMap = Int32.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "ChaosQuickMap"));
            SharedState.OrderQuickMap = Int32.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "OrderQuickMap"));
            SharedState.ChaosCampaignMap = Int32.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "ChaosCampaignMap"));
            SharedState.OrderCampaignMap = Int32.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "OrderCampaignMap"));
            SharedState.ChaosRandomMap = bool.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "ChaosRandomMap"));
            SharedState.OrderRandomMap = bool.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "OrderRandomMap"));
            // The completed-map lists travel as comma strings written by IntsListToString.
            SharedState.OrderCompletedMaps = StringToIntsList(CallStringAndroidJavaMethodWithOneString("getSharedData", "OrderCompletedMaps"));
            SharedState.ChaosCompletedMaps = StringToIntsList(CallStringAndroidJavaMethodWithOneString("getSharedData", "ChaosCompletedMaps"));
            SharedState.FinishedChaosCampaign = Boolean.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "FinishedChaosCampaign"));
            SharedState.FinishedOrderCampaign = Boolean.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "FinishedOrderCampaign"));
            SharedState.FinishedBasicTutorial = Boolean.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "FinishedBasicTutorial"));
            SharedState.FinishedCombatTutorial = Boolean.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "FinishedCombatTutorial"));
            SharedState.ClickedOnTile = Boolean.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "ClickedOnTile"));
            SharedState.CohortEventNumber = Int32.Parse(CallStringAndroidJavaMethodWithOneString("getSharedData", "CohortEventNumber"));
            // Copied as text; FindOrCreateSharedState compares it with Global.Consts.Version on
            // later scene loads.
            SharedState.VersionNumber = CallStringAndroidJavaMethodWithOneString("getSharedData", "VersionNumber");
        }
    }

    /// <summary>
    /// Sends a named event through the Java activity's event-logging method; does nothing off
    /// Android.
    /// </summary>
    public void AndroidFlurryLogEvent(string strEvent)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            CallVoidAndroidJavaMethodWithOneString("flurryLogEvent", strEvent);
        }
    }

    /// <summary>
    /// Logs each cohort step at most once and in rising order: the event's number must exceed the
    /// stored CohortEventNumber, and numbers 7 and up count only on the Order side. The new number
    /// is saved before logging and sent with a three-digit prefix, so event 5 named Start is sent
    /// as 005Start.
    /// </summary>
    public void LogCohortEvent(ECohortEvent eCohortEvent, string strEventName)
    {
        int nEventNumber = (int)eCohortEvent;

        if (nEventNumber > SharedState.CohortEventNumber)
        {
            if (nEventNumber < 7 || SharedState.Side == ESide.Order)
            {
                SharedState.CohortEventNumber = nEventNumber;
                WriteSharedState();

                AndroidFlurryLogEvent(nEventNumber.ToString("000") + strEventName);           
            }
        }
    }

    /// <summary>
    /// Inverse of StringToIntsList: [1, 2, 3] gives "1,2,3", and an empty or null list gives an
    /// empty string.
    /// </summary>
    protected string IntsListToString(List<int> listOfInts)
    {
        string result = string.Empty;
        if (listOfInts != null)
        {
            foreach (int n in listOfInts)
            {
                if (result.Length > 0)
                {
                    result += ",";
                }

                result += n.ToString();
            }
        }

        return result;
    }

    /// <summary>
    /// Pushes every persisted SharedState field to Java under the same keys SyncSharedState reads;
    /// numbers and bools use ToString and the map lists use IntsListToString.
    /// </summary>
    protected void SetSharedState()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "MusicVolume", SharedState.MusicVolume.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "SoundVolume", SharedState.SoundVolume.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "Brightness", SharedState.Brightness.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "ChaosQuickMap", SharedState.ChaosQuickMap.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "OrderQuickMap", SharedState.OrderQuickMap.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "ChaosCampaignMap", SharedState.ChaosCampaignMap.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "OrderCampaignMap", SharedState.OrderCampaignMap.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "ChaosRandomMap", SharedState.ChaosRandomMap.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "OrderRandomMap", SharedState.OrderRandomMap.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "OrderCompletedMaps", IntsListToString(SharedState.OrderCompletedMaps));
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "ChaosCompletedMaps", IntsListToString(SharedState.ChaosCompletedMaps));
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "FinishedChaosCampaign", SharedState.FinishedChaosCampaign.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "FinishedOrderCampaign", SharedState.FinishedOrderCampaign.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "FinishedBasicTutorial", SharedState.FinishedBasicTutorial.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "FinishedCombatTutorial", SharedState.FinishedCombatTutorial.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "ClickedOnTile", SharedState.ClickedOnTile.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "CohortEventNumber", SharedState.CohortEventNumber.ToString());
            CallVoidAndroidJavaMethodWithTwoStrings("setSharedData", "VersionNumber", SharedState.VersionNumber);
        }
    }

    /// <summary>
    /// Has the Java side save its internal file, after first pushing current values so the file
    /// matches SharedState.
    /// </summary>
    public void WriteSharedState()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            SetSharedState();
            CallVoidAndroidJavaMethod("writeSharedDataToInternalFile");
        }
    }

    /// <summary>
    /// Keeps one SharedState across scenes: each scene carries an object named NewSharedState. On
    /// the first load no SharedState exists, so the new one is renamed, kept with DontDestroyOnLoad
    /// and synced from Android storage; on later loads the kept one is used and the scene's copy
    /// destroyed. NewSharedState must exist whenever no SharedState is found.
    /// </summary>
    protected void FindOrCreateSharedState()
    {
        GameObject sharedGameObject = GameObject.Find("SharedState");
        GameObject newSharedGameObject = GameObject.Find("NewSharedState");

        if (sharedGameObject == null)
        {
            newSharedGameObject.name = "SharedState";
            m_sharedState = newSharedGameObject.GetComponent<SharedState>();
            DontDestroyOnLoad(newSharedGameObject);
            SyncSharedState();
        }
        else
        {
            m_sharedState = sharedGameObject.GetComponent<SharedState>();
            // The compare ignores case; any mismatch, including a null stored version, raises
            // CohortEventNumber so LogCohortEvent logs no event numbered 9999 or lower.
            if (m_sharedState.VersionNumber == null || !m_sharedState.VersionNumber.Equals(Global.Consts.Version, System.StringComparison.OrdinalIgnoreCase))
            {
                // In case the user installed the newest apk before finishing the last cohort event of the old apk
                m_sharedState.CohortEventNumber = 9999;
            }

            Destroy(newSharedGameObject);
        }
    }

    /// <summary>
    /// Reuses audio sources kept from an earlier scene or creates and keeps new ones, then applies
    /// volumes from SharedState, so it must run after FindOrCreateSharedState. Only the music
    /// source loops.
    /// </summary>
    protected void FindOrCreateAudioPlayers()
    {
        GameObject musicSourceGameObject = GameObject.Find("MusicSource");
        if (musicSourceGameObject == null)
        {
            musicSourceGameObject = new GameObject("MusicSource");
            m_musicSource = musicSourceGameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            GameObject.DontDestroyOnLoad(musicSourceGameObject);
        }
        else
        {
            m_musicSource = musicSourceGameObject.GetComponent<AudioSource>();
        }

        m_musicSource.loop = true;
        m_musicSource.volume = SharedState.MusicVolume;

        GameObject soundSourceGameObject = GameObject.Find("SoundSource");
        if (soundSourceGameObject == null)
        {
            soundSourceGameObject = new GameObject("SoundSource");
            m_soundSource = soundSourceGameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            GameObject.DontDestroyOnLoad(soundSourceGameObject);
        }
        else
        {
            m_soundSource = soundSourceGameObject.GetComponent<AudioSource>();
        }
        m_soundSource.volume = SharedState.SoundVolume;
    }

    // Use this for initialization
    void Start()
    {
        // Order matters: the audio setup reads volumes from SharedState, and the NextStageName
        // check below needs it too.
        FindOrCreateSharedState();
        FindOrCreateAudioPlayers();

        // Records the current scene name when the next stage is a gameplay stage; the static field
        // behind LastGameplaySceneName keeps it across scene loads.
        if (SharedState.NextStageName.StartsWith("Gameplay"))
        {
            LastGameplaySceneName = Application.loadedLevelName;
        }

        m_atlasRenderer.Start();

        m_stageManager = new StageManager(this);

        // Every object tagged Stage needs a Stage component; each gets its own TextureManager,
        // filled by the stage's AddGUITextures.
        foreach (GameObject stageGameObject in GameObject.FindGameObjectsWithTag("Stage"))
        {
            Stage stage = stageGameObject.GetComponent<Stage>();
            TextureManager tm = new TextureManager();
            stage.AddGUITextures(tm);
            m_allTextureAtlasManagers.Add(stage, tm);
        }

        // Created only once, because the SharedState holding it persists across scenes.
        if (SharedState.ItemManager == null)
        {
            SharedState.ItemManager = new ItemDataManager();
        }
    }

    /// <summary>
    /// Logs an error and keeps the current stage when no object has that name; either way the next
    /// StageManager.Update is skipped for one frame.
    /// </summary>
    public void FindAndSwitchToStage(string strStageName)
    {
        GameObject stageGameObject = GameObject.Find(strStageName);

        if (stageGameObject == null)
        {
            Debug.LogError("Could not find stage:" + strStageName);
        }
        else
        {
            Stage stage = stageGameObject.GetComponent<Stage>();

            this.StageManager.SwitchToStage(stage);
        }

        m_bIgnoreFirstUpdate = true;
    }

    public void Quit()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// The message argument is ignored; each call writes the next numbered file.
    /// </summary>
    public void TakeScreenshot(string strMessage)
    {
        Application.CaptureScreenshot("Screenshot" + sm_nScreenshot.ToString() + ".png");
        sm_nScreenshot++;
    }

    /// <summary>
    /// Forces the battle pause only when its pause menu is not already shown, so an app pause never
    /// toggles an open menu closed; other stages ignore it.
    /// </summary>
    public void OnAndroidPause(string strMessage)
    {
        if (StageManager.StageCurrent is Battle)
        {
            Battle battle = StageManager.StageCurrent as Battle;

            if (!battle.IsPausedMenuVisible())
            {
                battle.ForcePauseGameNow();
            }
        }
    }

    /// <summary>
    /// Only called when the current stage is a Battle. While the loading-to-play screen is not
    /// Idle, only its Active state reacts, by pressing Play; otherwise the pause menu toggles
    /// between resume and pause.
    /// </summary>
    protected void HandleGameplayPause()
    {
        Battle battle = StageManager.StageCurrent as Battle;

        if (battle.BattleGUI.LoadingToPlay.State != LoadingToPlay.EState.Idle)
        {
            if (battle.BattleGUI.LoadingToPlay.State == LoadingToPlay.EState.Active)
            {
                battle.BattleGUI.LoadingToPlay.ClickPlayButton();
            }
        }
        else if (battle.IsPausedMenuVisible())
        {
            battle.BattleGUI.ClickResumeButton();
        }
        else
        {
            battle.BattleGUI.ClickPauseButton();
        }
    }

    public void OnAndroidMenuKeyPress(string strMessage)
    {
        if (StageManager.StageCurrent is Battle)
        {            
            HandleGameplayPause();
        }
    }

    /// <summary>
    /// Maps the back key to each stage's own back action. On ChooseSide it first closes the premium
    /// page and quits the process only if that page is not shown; stages not listed here ignore the
    /// key.
    /// </summary>
    public void OnAndroidBackKeyPress(string strMessage)
    {
        if (StageManager.StageCurrent is Battle)
        {
            HandleGameplayPause();
        }
        else if (StageManager.StageCurrent is ChooseSide)
        {
            ChooseSide chooseSide = StageManager.StageCurrent as ChooseSide;
            if (chooseSide.ShowBuyPremiumPage)
            {
                chooseSide.CloseBuyPremiumPage();
            }
            else
            {
                Quit();
            }
        }
        else if (StageManager.StageCurrent is MainMenu)
        {
            MainMenu mainMenu = StageManager.StageCurrent as MainMenu;
            mainMenu.ClickBackButton();
        }
        else if (StageManager.StageCurrent is Options)
        {
            Options options = StageManager.StageCurrent as Options;
            options.ClickBackButton();
        }
        else if (StageManager.StageCurrent is DifficultySelect)
        {
            DifficultySelect difficultySelect = StageManager.StageCurrent as DifficultySelect;
            difficultySelect.ClickBackButton();
        }
        else if (StageManager.StageCurrent is MapSelect)
        {
            MapSelect mapSelect = StageManager.StageCurrent as MapSelect;
            mapSelect.ClickBackButton();
        }
        else if (StageManager.StageCurrent is EndGame)
        {
            EndGame endGame = StageManager.StageCurrent as EndGame;
            endGame.ClickMainMenuButton();
        }
        else if (StageManager.StageCurrent is CampaignMap)
        {
            CampaignMap campaignMap = StageManager.StageCurrent as CampaignMap;
            campaignMap.ClickBackButton();
        }
        else if (StageManager.StageCurrent is Story)
        {
            Story story = StageManager.StageCurrent as Story;
            story.ClickSkipButton();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // On the first frame only, switches to the stage named in SharedState;
        // FindAndSwitchToStage also sets the skip flag checked below.
        if (m_bSwitchToNextState)
        {
            FindAndSwitchToStage(m_sharedState.NextStageName);
            m_bSwitchToNextState = false;
        }

        m_stylus.Update();

        // Unity reports the Android back button as Escape, so it gets the same back-key handling.
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            OnAndroidBackKeyPress(string.Empty);
        }

        if (Input.GetKey(KeyCode.J) && m_stageManager.StageCurrent is EndGame)
        {
            SharedState.GameVersionType = EGameVersionType.Premium;
        }

        // The stylus and key checks above still run in a skipped frame; only StageManager.Update
        // waits until the frame after a switch.
        if (m_bIgnoreFirstUpdate)
        {
            m_bIgnoreFirstUpdate = false;
            return;
        }

        m_stageManager.Update();
    }

    /// <summary>
    /// Draws particles only during a repaint event or when no GUI event is current, as when called
    /// from a camera's OnPostRender, so other OnGUI event passes draw nothing.
    /// </summary>
    public void OnParticlesRender()
    {
        Stage stageCurrent = this.m_stageManager.StageCurrent;
        if (stageCurrent != null)
        {
            if (Event.current == null || Event.current.type == EventType.Repaint)
            {
                stageCurrent.RenderParticles(m_world);
            }
        }
    }

    /// <summary>
    /// Same event filter as OnParticlesRender; renders the world's GUI through the atlas renderer
    /// with the current stage's texture manager.
    /// </summary>
    public void OnGUIRender()
    {
        if (this.m_stageManager.StageCurrent != null)
        {
            if (Event.current == null || Event.current.type == EventType.Repaint)
            {
                TextureManager tm = m_allTextureAtlasManagers[this.m_stageManager.StageCurrent];
                this.m_atlasRenderer.RenderGUI(this.m_world, tm);
            }
        }
    }
}
