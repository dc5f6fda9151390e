/*
 * Drives the loaded track scene with simulated key presses and then checks steering, speed, engine
 * pitch, drifts, scoring, pickups, oil, the AI car, skid marks, pausing, finishing, restarting and
 * reloading. xUnit builds a new instance for each test, so the constructor reloads the scene and
 * resets the time scale and the difficulty that other tests leave changed. The helpers find cars
 * by player number, read score totals, measure yaw and advance frames until a condition holds.
 * Console output is captured so tests can look for logged sound names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game played through the track scene as the example lays it out, frame by frame.
/// </summary>
public class TrackSceneTests {
    /// <summary>
    /// Collects everything written to the console, where the played "sound: multiplier" entry that
    /// the drift test looks for ends up.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public TrackSceneTests() {
        Console.SetOut(log);
        // The pause and finish tests leave the time scale at 0, and the engine's static state
        // carries over between tests.
        Time.timeScale = 1;
        Difficulty.Instance.SetDifficulty(0);
        TrackScene.Load();
        // One frame runs before each test so the scene's first update has already happened.
        TrackScene.Frames(1);
    }

    /// <summary>
    /// Single throws unless exactly one car reports that player number.
    /// </summary>
    private static CarBehavior Car(int number) => Object.FindObjectsOfType<CarBehavior>().Single(c => c.GetPlayerNumber() == number);
    private static List<float> Totals => Object.FindObjectOfType<ScoreManager>().GetScores();
    /// <summary>
    /// Heading in degrees measured in the XZ plane: forward (0, 0, 1) gives 0 and (1, 0, 0) gives
    /// 90.
    /// </summary>
    private static float Yaw(Transform t) => MathF.Atan2(t.forward.x, t.forward.z) * 180 / MathF.PI;

    /// <summary>Yaw change a frame, with the car stopped before each frame so only the keys turn it.</summary>
    private static List<float> Turns(CarBehavior car, int frames, params KeyCode[] keys) {
        var turns = new List<float>();
        for (int i = 0; i < frames; i++) {
            car.GetComponent<Rigidbody>().velocity = Vector3.zero;
            float before = Yaw(car.transform);
            TrackScene.Frames(1, keys);
            // Wraps the yaw change into -180 to 180, so crossing the seam still gives a small
            // value: 179 to -179 gives -358, then (182 % 360) - 180 = 2.
            turns.Add((Yaw(car.transform) - before + 540) % 360 - 180);
        }

        return turns;
    }

    /// <summary>
    /// Returns how many frames ran before the condition held, counting from 1, and throws once max
    /// frames pass without it.
    /// </summary>
    private static int FramesUntil(Func<bool> condition, int max = 400) {
        for (int i = 1; i <= max; i++) {
            TrackScene.Frames(1);
            if (condition()) return i;
        }

        throw new Exception("condition never met");
    }

    [Fact]
    public void Drive() {
        var turns = Turns(Car(0), 16, KeyCode.D);
        // Holding D raises the turn by 2.5 degrees a frame, and by the sixteenth frame it is 35
        // degrees.
        Assert.Equal(new[] {2.5f, 5f, 7.5f}, turns.Take(3).Select(t => MathF.Round(t, 2)));
        Assert.Equal(35f, turns.Last(), 2);
        // The left arrow steers the second car to negative yaw.
        Assert.True(Turns(Car(1), 2, KeyCode.LeftArrow).All(t => t < 0));

        TrackScene.Frames(30);
        var speed = Car(0).GetComponent<Rigidbody>().velocity.magnitude;
        // After 30 unsteered frames the speed must lie between 3 and 4.8.
        Assert.InRange(speed, 3f, 3f + 1.8f);
        // Engine pitch follows speed: at speed 4 it is 4 * 3.6 / 3 = 4.8.
        Assert.Equal(speed * 3.6f / 3f, Car(0).GetComponent<AudioSource>().pitch, 3);

        // A plain copy of the prefab must stay put and unturned while A and D are held.
        var idle = Object.Instantiate(TrackScene.CarPrefab, new Vector3(-2, 0, 0), Quaternion.identity, null);
        TrackScene.Frames(10, KeyCode.A, KeyCode.D);
        Assert.Equal(new Vector3(-2, 0, 0), idle.transform.position);
        Assert.Equal(0f, Yaw(idle.transform));
    }

    [Fact]
    public void TurnRateWindsDownToZero() {
        var car = Car(0);
        Turns(car, 14, KeyCode.D);
        // Once the keys are released, no frame may turn the car back the other way beyond a small
        // tolerance.
        Assert.All(Turns(car, 25), t => Assert.True(t > -0.001f));
    }

    [Fact]
    public void DriftBeginsAndEndsAfterTheGap() {
        var car = Car(0);
        int begins = 0, ends = 0;
        car.AddOnBeginDriftCallback(() => begins++);
        car.AddOnEndDriftCallback(() => ends++);
        TrackScene.Frames(10, KeyCode.D);
        // Ten frames of D start exactly one drift and end none.
        Assert.Equal((1, 0), (begins, ends));

        int sinceDrift = 0;
        // sinceDrift counts the frames since IsDrifting last held, so the assertion pins the end
        // callback to 27 frames after the drift stops.
        FramesUntil(() => {
            sinceDrift = car.IsDrifting() ? 0 : sinceDrift + 1;
            return ends == 1;
        });
        Assert.Equal(27, sinceDrift);

        ends = 0;
        TrackScene.Frames(10, KeyCode.D);
        Assert.True(car.IsDrifting());
        // At x = -4.5 the drift must end on the very next frame instead of after the gap.
        car.transform.position = new Vector3(-4.5f, 0, car.transform.position.z);
        TrackScene.Frames(1);
        Assert.Equal(1, ends);
    }

    [Fact]
    public void DriftScoresWithMultiplierAndStashesIntoTheTotal() {
        var car = Car(0);
        var score = car.GetComponent<Score>();
        // At x = -3 with no drift running, no multiplier sound may play.
        car.transform.position = new Vector3(-3, 0, 0);
        TrackScene.Frames(5);
        Assert.DoesNotContain("sound: multiplier", log.ToString());

        car.transform.position = new Vector3(0, 0, 0);
        TrackScene.Frames(10, KeyCode.D);
        Assert.True(score.currentScore > 0);
        // Reaching x = -3 while drift points are held plays the multiplier sound.
        car.transform.position = new Vector3(-3, 0, car.transform.position.z);
        TrackScene.Frames(1);
        Assert.Contains("sound: multiplier", log.ToString());

        float before = score.currentScore;
        // Once the running score drops to 0 it has been moved into the total, which must exceed
        // the score before it fell and appear as the first score text.
        FramesUntil(() => score.currentScore == 0);
        TrackScene.Frames(1);
        Assert.True(Totals[0] > before);
        Assert.Equal(Totals[0].ToString(), TrackScene.ScoreTexts[0].text);
    }

    [Fact]
    public void DetectorCallsBackPerTag() {
        var detector = Car(0).GetComponent<Detector>();
        var calls = new List<string>();
        detector.RegisterBeginSpecificCallback(Constants.Tags.border, () => calls.Add("begin"));
        detector.RegisterEndSpecificCallback(Constants.Tags.border, () => calls.Add("end"));
        // Three frames at x = -3 and then three back at the centre must give one begin and then
        // one end for the border tag.
        Car(0).transform.position = new Vector3(-3, 0, 0);
        TrackScene.Frames(3);
        Car(0).transform.position = new Vector3(0, 0, 0);
        TrackScene.Frames(3);
        Assert.Equal(new[] {"begin", "end"}, calls);
    }

    [Fact]
    public void PickupAddsTenThousand() {
        // Driving straight past z = 11 collects the pickup, whose whole value is the first total.
        FramesUntil(() => Car(0).transform.position.z > 11);
        Assert.Equal(10000f, Totals[0]);
    }

    [Fact]
    public void AiCarDropsOilThatMakesTheCarSlippery() {
        // A fixed seed makes the oil drop repeat from run to run.
        UnityEngine.Random.InitState(1);
        var car = Car(0);
        var ai = TrackScene.AiCar.transform;
        car.transform.position = ai.position;
        TrackScene.Frames(1);
        var oil = Engine.Objects.Single(g => g.CompareTag(Constants.Tags.oil));
        // The oil lands 4 units ahead of the AI car on z, within a tolerance of 0.1.
        Assert.Equal(ai.position.z + 4, oil.transform.position.z, 1);

        car.transform.position = new Vector3(-2, 0, 0);
        TrackScene.Frames(1);
        car.transform.position = ai.position;
        TrackScene.Frames(1);
        // Leaving and coming back to the AI car must not drop a second patch.
        Assert.Single(Engine.Objects, g => g.CompareTag(Constants.Tags.oil));

        var friction = car.GetComponent<CapsuleCollider>().material;
        // Friction returns to 0.6 after 61 frames at level 2 but after 2 frames at level 0; level
        // 0 comes last so the difficulty ends where the constructor set it.
        foreach (var (level, frames) in new[] {(2, 61), (0, 2)}) {
            Difficulty.Instance.SetDifficulty(level);
            car.transform.position = oil.transform.position;
            TrackScene.Frames(1);
            Assert.Equal(0.01f, friction.dynamicFriction);
            car.transform.position = new Vector3(-2, 0, 0);
            Assert.Equal(frames, FramesUntil(() => friction.staticFriction == 0.6f));
        }
    }

    [Fact]
    public void AiCarChasesTheFirstPlayerInReach() {
        var ai = TrackScene.AiCar;
        // A car 3 units to the left and 4 behind makes the AI car switch its behavior off and turn
        // toward negative x.
        Car(0).transform.position = ai.transform.position + new Vector3(-3, 0, -4);
        TrackScene.Frames(10);
        Assert.False(ai.GetComponent<AICarBehavior>().enabled);
        Assert.True(ai.transform.forward.x < -0.2f);

        var marks = TrackScene.Skidmarks;
        int start = marks.count;
        // Moving the car far away re-enables the behavior, and new skid marks must lie within 1.5
        // units of the AI car.
        Car(0).transform.position = new Vector3(0, 0, -30);
        TrackScene.Frames(5);
        Assert.True(ai.GetComponent<AICarBehavior>().enabled);
        Assert.Contains(marks.marks.Skip(start).Take(marks.count - start), m => (m.pos - ai.transform.position).magnitude < 1.5f);
    }

    [Fact]
    public void SkidMarksChainWhileDrifting() {
        var marks = TrackScene.Skidmarks;
        // Forty straight frames first, so the car is moving when the drift starts.
        TrackScene.Frames(40);
        int start = marks.count;
        TrackScene.Frames(10, KeyCode.D);
        var strip = marks.marks.Skip(start).Take(marks.count - start).ToList();
        Assert.True(strip.Count > 6);
        // The first two marks each start a strip, and each later mark continues the mark two
        // places before it, so two strips grow side by side; reading from start assumes the
        // 1024-slot ring has not wrapped.
        Assert.Equal(new[] {-1, -1}, strip.Take(2).Select(m => m.lastIndex));
        Assert.Equal(Enumerable.Range(start, strip.Count - 2), strip.Skip(2).Select(m => m.lastIndex));
    }

    [Fact]
    public void EscapePausesAndResumes() {
        // Escape pauses: time stops, the escape panel shows, the mixer drops to -80, and the car
        // holds still for ten frames.
        TrackScene.Frames(1, KeyCode.Escape);
        Assert.Equal((0f, true), (Time.timeScale, TrackScene.EscapePanel.activeSelf));
        TrackScene.Mixer.GetFloat("volume", out float volume);
        Assert.Equal(-80f, volume);
        var position = Car(0).transform.position;
        TrackScene.Frames(10);
        Assert.Equal(position, Car(0).transform.position);

        // A second Escape undoes all three.
        TrackScene.Frames(1, KeyCode.Escape);
        TrackScene.Mixer.GetFloat("volume", out volume);
        Assert.Equal((1f, false, 0f), (Time.timeScale, TrackScene.EscapePanel.activeSelf, volume));

        TrackScene.Frames(1, KeyCode.Escape);
        // Continue on the UI manager resumes the game just like a second Escape.
        Object.FindObjectOfType<UIManager>().Continue();
        TrackScene.Frames(1);
        Assert.Equal((1f, false), (Time.timeScale, TrackScene.EscapePanel.activeSelf));
    }

    [Fact]
    public void FinishShowsTotalsThenRestartsOrLoadsTheMenu() {
        Object.FindObjectOfType<ScoreManager>().AddToTotalScore(0, 42);
        // The car is placed at z = 40 so the race finishes on the next frame.
        Car(0).transform.position = new Vector3(0, 0, 40);
        TrackScene.Frames(1);
        Assert.True(TrackScene.FinishedPanel.activeSelf);
        Assert.Equal(new[] {"Player 1: 42", "Player 2: " + Totals[1]}, TrackScene.PlayerScores.Select(t => t.text));
        Assert.Equal(0f, Time.timeScale);
        // Two Escape presses after the finish must leave the escape panel hidden and time still
        // stopped.
        TrackScene.Frames(1, KeyCode.Escape);
        TrackScene.Frames(1, KeyCode.Escape);
        Assert.Equal((0f, false), (Time.timeScale, TrackScene.EscapePanel.activeSelf));

        Object.FindObjectOfType<UIManager>().Restart();
        TrackScene.Frames(1);
        // Restart brings the totals back to zero for both players, with two cars and full volume.
        Assert.Equal(new[] {0f, 0f}, Totals);
        Assert.Equal(2, Object.FindObjectsOfType<CarBehavior>().Length);
        TrackScene.Mixer.GetFloat("volume", out float volume);
        Assert.Equal((1f, false, 0f), (Time.timeScale, TrackScene.FinishedPanel.activeSelf, volume));

        Object.FindObjectOfType<UIManager>().LoadMenu();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Loading the menu switches scenes and must leave no object of the track behind.
        Assert.Empty(Engine.Objects);
    }

    [Fact]
    public void ScoreRules() {
        var bus = Eventbus.Instance;
        var cars = Object.FindObjectsOfType<CarBehavior>().OrderBy(c => c.GetPlayerNumber()).ToList();
        Object.FindObjectOfType<ScoreManager>().AddToTotalScore(0, 5);
        bus.Publish(this, new StartDrivingEvent(cars));
        // A start-driving event must keep the totals already earned.
        Assert.Equal(5f, Totals[0]);

        bus.Publish(this, new StartRequestedEvent(true));
        // A start request with true clears the list of totals.
        Assert.Empty(Totals);
        // Each car spawns twice, yet only two totals must exist, so repeated spawns add no
        // entries.
        cars.Concat(cars).ToList().ForEach(c => bus.Publish(this, new PlayerSpawnedEvent(c.gameObject)));
        Assert.Equal(2, Totals.Count);
    }

    [Fact]
    public void ReloadLaysTheSceneOutAgain() {
        TrackScene.Frames(50, KeyCode.D);
        // Reloading after fifty frames of D must bring back two cars, one UI manager and the first
        // car near its start, still in the Track scene.
        Car(0).reloadScene();
        TrackScene.Frames(1);
        Assert.Equal(2, Object.FindObjectsOfType<CarBehavior>().Length);
        Assert.Single(Object.FindObjectsOfType<UIManager>());
        Assert.True(Car(0).transform.position.z < 0.1f);
        Assert.Equal("Track", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DebugLineIsGoneAfterItsTime() {
        // A line drawn for one second must survive 45 frames and be gone by frame 55.
        DebugRenderer.DrawLine(Vector3.zero, Vector3.one, Color.red, 1f);
        Assert.Single(Object.FindObjectsOfType<LineRenderer>());
        TrackScene.Frames(45);
        Assert.Single(Object.FindObjectsOfType<LineRenderer>());
        TrackScene.Frames(10);
        Assert.Empty(Object.FindObjectsOfType<LineRenderer>());
    }
}
