/*
 * Builds the objects of the track scene in code and steps it for the host. Load registers Layout
 * as the SceneManager loader before the first load, so every load of the scene named by Name
 * builds a fresh set of objects, including a reload started from game code. Layout fills each
 * component's private serialized fields by name through Add, as a scene file would. The static
 * properties keep the latest layout's objects for the host to read. Frames holds a set of keys for
 * a run of frames and releases them afterwards.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: lays out the objects that the track scene holds, setting serialized values by
/// field name as Unity's scene loader does, and runs frames with keys held.
/// </summary>
public static class TrackScene {
    public const string Name = "Track";

    /// <summary>
    /// Reassigned by each layout, so after a reload of this scene these point at the new objects
    /// rather than the destroyed ones.
    /// </summary>
    public static List<Text> ScoreTexts { get; private set; }
    public static List<Text> PlayerScores { get; private set; }
    public static GameObject EscapePanel { get; private set; }
    public static GameObject FinishedPanel { get; private set; }
    public static AudioMixer Mixer { get; private set; }
    public static Skidmarks Skidmarks { get; private set; }
    public static GameObject CarPrefab { get; private set; }
    public static GameObject AiCar { get; private set; }

    /// <summary>Lays out the track scene whenever it is loaded.</summary>
    public static void Load() {
        // Set before the load below so that the first load is laid out too; loading any other
        // scene name builds nothing.
        SceneManager.Loader = scene => {
            if (scene == Name) Layout();
        };
        SceneManager.LoadScene(Name);
    }

    public static void Frames(int count, params KeyCode[] keys) {
        // Keys not held before go into Input's down set, and the engine clears that set at the end
        // of the first frame. As a result, GetKeyDown is true only in the first of the count
        // frames, while GetKey stays true for all of them. With a count of 0 no frame runs, so the
        // down set keeps these keys until the next frame.
        Input.Hold(keys);
        for (int i = 0; i < count; i++) {
            Engine.RunFrame();
        }

        // Holding nothing between commands makes the next command's keys count as newly pressed,
        // so each "30 D" line starts with a key-down frame.
        Input.Hold();
    }

    private static void Layout() {
        var track = new GameObject("Track") {tag = Constants.Tags.track};
        // Solid boxes at x = -5 and x = 8, 200 long and centred on z = 50, so the lane runs from z
        // = -50 to z = 150.
        Box("LeftBorder", Constants.Tags.border, new Vector3(-5, 0, 50), new Vector3(1, 1, 200), false, track);
        Box("RightBorder", Constants.Tags.border, new Vector3(8, 0, 50), new Vector3(1, 1, 200), false, track);
        Box("Pickup", Constants.Tags.pickup, new Vector3(0, 0, 10), Vector3.one, true, track).AddComponent<PickupValue>();
        // 12 wide round x = 1.5, so it spans x = -4.5 to 7.5 at z = 40 and reaches both borders;
        // as a trigger it reaches FinishLine through OnTriggerEnter.
        Box("Finish", "Untagged", new Vector3(1.5f, 0, 40), new Vector3(12, 1, 1), true, track).AddComponent<FinishLine>();
        Add<EnvironmentManager>(new GameObject("EnvironmentManager"), ("envObject", track));

        // A template: it is inactive and has no parent, so Engine.Objects skips it and Print
        // counts only spawned pools. SpawnOilBehavior receives it as its oil field.
        var oil = Box("Oil", Constants.Tags.oil, Vector3.zero, new Vector3(2, 1, 2), true, null);
        oil.SetActive(false);
        oil.AddComponent<oilSlipperyScript>();
        oil.AddComponent<oilRenderOrder>();

        AiCar = Box("AiCar", Constants.Tags.aiCar, new Vector3(3, 0, 16), new Vector3(1, 1, 2), true, null);
        // Turning 180 degrees about y makes the car's local forward (0, 0, 1) point along -z, back
        // towards the player start. The rotation has to be set before Wheels is called below,
        // which places the wheels by it.
        AiCar.transform.rotation = Quaternion.Euler(0, 180, 0);
        AiCar.AddComponent<Rigidbody>();
        AiCar.AddComponent<AICarBehavior>();
        Add<CrashBehaviour>(AiCar, ("detectionRadius", 6f), ("maxSpeed", 5f), ("acceleration", 2f),
            ("turnSpeed", 90f), ("predictionFactor", 0.5f));
        Add<SpawnOilBehavior>(AiCar, ("spawnChance", 0.5f), ("oil", oil));
        Wheels<AIWheelSkid>(AiCar);

        // Kept inactive so the engine runs none of its behaviours; PlayerManager spawns each car
        // from it, 4 units apart in x.
        CarPrefab = new GameObject("PlayerCar") {tag = Constants.Tags.playerCar};
        CarPrefab.SetActive(false);
        CarPrefab.AddComponent<Rigidbody>();
        // Sized 2 long in z, like the AI car's box.
        CarPrefab.AddComponent<CapsuleCollider>().size = new Vector3(1, 1, 2);
        Add<CarBehavior>(CarPrefab, ("thresholdForDrifting", 0.3f));
        CarPrefab.AddComponent<Detector>();
        CarPrefab.AddComponent<Score>();
        CarPrefab.AddComponent<AudioSource>();
        CarPrefab.AddComponent<MeshRenderer>();
        foreach (var wheel in Wheels<WheelSkid>(CarPrefab)) {
            wheel.gameObject.AddComponent<SkidMarkRenderOrder>();
        }

        Skidmarks = new GameObject("Skidmarks").AddComponent<Skidmarks>();
        // Indexed by player number; Print reads ScoreTexts[number], so the two entries match
        // playerCount 2.
        ScoreTexts = new List<Text> {Text("Score1", null), Text("Score2", null)};
        Add<ScoreManager>(new GameObject("ScoreManager"), ("scoreTexts", ScoreTexts));

        EscapePanel = new GameObject("EscapePanel");
        EscapePanel.SetActive(false);
        FinishedPanel = new GameObject("FinishedPanel");
        FinishedPanel.SetActive(false);
        // Children of FinishedPanel, so they are active in the hierarchy only while the panel is
        // shown.
        PlayerScores = new List<Text> {Text("PlayerScore1", FinishedPanel), Text("PlayerScore2", FinishedPanel)};
        Mixer = new AudioMixer();
        Mixer.SetFloat("volume", 0f);
        Add<UIManager>(new GameObject("UIManager"), ("escapePanel", EscapePanel), ("finishedPanel", FinishedPanel),
            ("playerScores", PlayerScores), ("mixer", Mixer));

        var sound = new GameObject("SoundManager");
        sound.AddComponent<AudioSource>();
        var clip = new AudioClip {name = "multiplier"};
        Add<SoundManager>(sound, ("sounds", new List<SoundData> {new SoundData {type = nameof(MultiplierIncreasedEvent), clip = clip}}));

        // leftKeys[i] and rightKeys[i] go to player i. Player 1 (number 0) steers with A and D,
        // and player 2 with LeftArrow and RightArrow.
        Add<PlayerManager>(new GameObject("PlayerManager"), ("carPrefab", CarPrefab), ("playerCount", 2),
            ("leftKeys", new List<KeyCode> {KeyCode.A, KeyCode.LeftArrow}),
            ("rightKeys", new List<KeyCode> {KeyCode.D, KeyCode.RightArrow}));
        new GameObject("FireEvents").AddComponent<FireEvents>();
        new GameObject("Helper");
    }

    /// <summary>
    /// Adds the component, then writes each named field, public or private, by reflection. A
    /// misspelt name makes GetField return null, so SetValue throws a NullReferenceException. A
    /// value of the wrong type makes SetValue throw an ArgumentException.
    /// </summary>
    private static T Add<T>(GameObject target, params (string field, object value)[] values) where T : Component, new() {
        var component = target.AddComponent<T>();
        foreach (var (field, value) in values) {
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
        }

        return component;
    }

    private static GameObject Box(string name, string tag, Vector3 position, Vector3 size, bool trigger, GameObject parent) {
        var box = new GameObject(name) {tag = tag};
        box.transform.parent = parent?.transform;
        box.transform.position = position;
        var collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Places two wheel children at local offsets (-0.5, 0, -0.8) and (0.5, 0, -0.8), turned by the
    /// car's rotation. For the AI car at (3, 0, 16), turned 180 degrees, the offsets become (0.5,
    /// 0, 0.8) and (-0.5, 0, 0.8), so the wheels sit at (3.5, 0, 16.8) and (2.5, 0, 16.8), behind
    /// it along its forward.
    /// </summary>
    private static List<T> Wheels<T>(GameObject car) where T : Component, new() {
        var wheels = new List<T>();
        foreach (var x in new[] {-0.5f, 0.5f}) {
            var wheel = new GameObject("Wheel");
            wheel.transform.parent = car.transform;
            wheel.transform.position = car.transform.position + car.transform.rotation * new Vector3(x, 0, -0.8f);
            wheels.Add(wheel.AddComponent<T>());
        }

        return wheels;
    }

    private static Text Text(string name, GameObject parent) {
        var text = new GameObject(name).AddComponent<Text>();
        text.transform.parent = parent?.transform;
        return text;
    }
}
