/*
 * Unit checks of rules that need little or no scene: difficulty clamping and its per-level
 * modifiers, which tags a Detector accepts, how many hits one frame's ray gives, and the
 * collection and vector extension helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Tests and the example share one engine state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests {
    [Fact]
    public void DifficultyIsClampedToFiveLevelsWithModifiersPerLevel() {
        var difficulty = Difficulty.Instance;
        // Level 9 is clamped down to the top level 4; a step of -2 from there gives 2, and -5 from
        // 2 stops at 0 instead of going negative.
        difficulty.SetDifficulty(9);
        Assert.Equal(4, difficulty.CurDifficulty);
        Assert.Equal(1f, (float) difficulty.getModifier(DifProperty.OIL_WEAR_OFF));
        difficulty.changeDifficulty(-2);
        Assert.Equal(2, difficulty.CurDifficulty);
        Assert.Equal(60, (int) difficulty.getModifier(DifProperty.PICKUP_DISTANCE));
        difficulty.changeDifficulty(-5);
        Assert.Equal(0, difficulty.CurDifficulty);
        // With no argument the level rises by one, from 0 to 1, where the speed modifier is 1.1.
        difficulty.changeDifficulty();
        Assert.Equal(1.1f, (float) difficulty.getModifier(DifProperty.SPEED));
        // The Difficulty instance outlives the test, so the level goes back to 0 for the tests
        // that follow.
        difficulty.SetDifficulty(0);
    }

    [Fact]
    public void DetectorRefusesTagsThatAreNotPointRelevant() {
        var detector = new GameObject().AddComponent<Detector>();
        // Pickup and oil tags are refused with a plain Exception for both begin and end callbacks,
        // while border is accepted.
        Assert.Throws<Exception>(() => detector.RegisterBeginSpecificCallback(Constants.Tags.pickup, () => { }));
        Assert.Throws<Exception>(() => detector.RegisterEndSpecificCallback(Constants.Tags.oil, () => { }));
        detector.RegisterBeginSpecificCallback(Constants.Tags.border, () => { });
    }

    [Fact]
    public void DetectorCastsEachRayOnce() {
        // The empty scene leaves only the detector and one box 2 units ahead on z, so exactly one
        // hit in the frame is expected.
        SceneManager.LoadScene("Empty");
        var detector = new GameObject().AddComponent<Detector>();
        var box = new GameObject {tag = Constants.Tags.aiCar};
        box.transform.position = new Vector3(0, 0, 2);
        box.AddComponent<BoxCollider>();
        Engine.RunFrame();
        Assert.Single(detector.AllHitsThisFrame);
        Assert.Single(detector.getAllHitsWithTags(Constants.Tags.aiCar));
    }

    [Fact]
    public void CollectionHelpers() {
        var target = new Dictionary<string, int> {{"a", 1}};
        target.AddAll(new Dictionary<string, int> {{"b", 2}});
        Assert.Equal(2, target["b"]);
        // A key already in the target dictionary makes AddAll throw ArgumentException, as
        // Dictionary.Add does.
        Assert.Throws<ArgumentException>(() => target.AddAll(new Dictionary<string, int> {{"a", 3}}));

        var points = new List<Vector3>();
        points.Add(1, 2, 3);
        Assert.Equal(3f, points[0].z);

        var list = Enumerable.Range(0, 20).ToList();
        var shuffled = list.Shuffle();
        // Shuffle must leave its source list in order and return the same 20 numbers in some
        // order.
        Assert.Equal(Enumerable.Range(0, 20), list);
        Assert.Equal(list, shuffled.OrderBy(i => i));
    }

    [Fact]
    public void VectorHelpers() {
        // The normal of (1, 0) is expected to be (0, -1).
        Assert.Equal((0f, -1f), (new Vector2(1, 0).GetNormal().x, new Vector2(1, 0).GetNormal().y));
        // A Vector2 (x, y) maps to the Vector3 (x, 0, y).
        Assert.Equal((3f, 0f, 4f), Tuple(new Vector2(3, 4).AsVec3()));
        Assert.Equal((3f, 0f, 4f), Tuple(new Vector2(3, 4).SetYToZero()));
        Assert.Equal((1f, 0f, 3f), Tuple(new Vector3(1, 2, 3).SetYToZero()));
        Assert.Equal((1f, 5f, 3f), Tuple(new Vector3(1, 2, 3).SetYToValue(5)));
        Assert.Equal((1f, 4f, 3f), Tuple(new Vector3(1, 2, 3).AddToYValue(2)));
        Assert.Equal(5f, new Vector2(0, 0).AbsDistanceTo(new Vector2(3, 4)));
        // (3, 4, 0) has length 5, so limiting it to 2 scales it by 0.4 to (1.2, 1.6); (1, 1, 0)
        // has length about 1.41 and stays as it is.
        var limited = new Vector3(3, 4, 0).Limit(2);
        Assert.Equal(1.2f, limited.x, 4);
        Assert.Equal(1.6f, limited.y, 4);
        Assert.Equal((1f, 1f, 0f), Tuple(new Vector3(1, 1, 0).Limit(2)));
    }

    /// <summary>
    /// Turns a vector into a value tuple so its components compare exactly and show up readably
    /// when an assertion fails.
    /// </summary>
    private static (float, float, float) Tuple(Vector3 v) => (v.x, v.y, v.z);
}
