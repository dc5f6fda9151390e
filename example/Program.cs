using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The start: lays out the track scene and reads one command a line from standard input:
/// "30 D LeftArrow" holds keys for 30 frames, "click Restart" clicks a UI button, "reload" reloads
/// the scene from player 1's car, "difficulty 2" sets the difficulty as the menu would.
/// </summary>
public static class Program {
    public static void Main() {
        TrackScene.Load();
        string line;
        while ((line = Console.ReadLine()) != null) {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // A click or a reload comes in a frame, as in Unity, so that frame runs too.
            int frames = 1;
            var keys = new KeyCode[0];
            if (words[0] == "click") {
                typeof(UIManager).GetMethod(words[1]).Invoke(Object.FindObjectOfType<UIManager>(), null);
            } else if (words[0] == "reload") {
                Object.FindObjectsOfType<CarBehavior>().Single(car => car.GetPlayerNumber() == 0).reloadScene();
            } else if (words[0] == "difficulty") {
                Difficulty.Instance.SetDifficulty(int.Parse(words[1]));
                frames = 0;
            } else {
                frames = int.Parse(words[0]);
                keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
            }

            TrackScene.Frames(frames, keys);
            Print();
        }
    }

    private static void Print() {
        foreach (var car in Object.FindObjectsOfType<CarBehavior>().OrderBy(car => car.GetPlayerNumber())) {
            int number = car.GetPlayerNumber();
            Console.WriteLine(FormattableString.Invariant(
                $"Player {number + 1}: at {car.transform.position} speed {car.GetComponent<Rigidbody>().velocity.magnitude:F2} drifting {car.IsDrifting()} score \"{TrackScene.ScoreTexts[number].text}\" friction {car.GetComponent<CapsuleCollider>().material.dynamicFriction}"));
        }

        var ai = Object.FindObjectOfType<AICarBehavior>();
        if (ai) {
            Console.WriteLine($"AI car: at {ai.transform.position} chasing {!ai.enabled}");
        }

        var ui = "";
        if (Object.FindObjectOfType<UIManager>()) {
            var shown = TrackScene.PlayerScores.Where(text => text.gameObject.activeInHierarchy).Select(text => text.text);
            TrackScene.Mixer.GetFloat("volume", out float volume);
            ui = $"pause panel {(TrackScene.EscapePanel.activeSelf ? "shown" : "hidden")}, finish panel " +
                 $"{(TrackScene.FinishedPanel.activeSelf ? "shown [" + string.Join(", ", shown) + "]" : "hidden")}, volume {volume}, ";
        }

        Console.WriteLine(FormattableString.Invariant(
            $"UI: {ui}time scale {Time.timeScale}, scene {SceneManager.GetActiveScene().name}, skid marks {(TrackScene.Skidmarks ? TrackScene.Skidmarks.count : 0)}, oil pools {Engine.Objects.Count(g => g.CompareTag(Constants.Tags.oil))}"));
    }
}
