/*
 * Casts a ring of horizontal rays around the object each physics step and keeps the hits. For each
 * tag in Constants.pointRelevantTags, it checks whether any hit had that tag this step and
 * compares the result with the previous step. The tag's begin callbacks fire when the tag appears
 * and its end callbacks fire when it disappears. Callbacks are registered per tag, and all tables
 * are reset on Awake and on each DestroyEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Detector : MonoBehaviour {
    [SerializeField] private float rayLength = 3f;
    [SerializeField] private int rays = 12;

    private readonly List<RaycastHit> hitsThisFrame = new List<RaycastHit>();
    private readonly Dictionary<string, bool> hitTypesLastFrame = new Dictionary<string, bool>();
    private readonly Dictionary<string, bool> hitTypesCurrent = new Dictionary<string, bool>();

    private readonly Dictionary<string, List<Action>> beginSpecificDriftCallback =
        new Dictionary<string, List<Action>>();

    private readonly Dictionary<string, List<Action>> endSpecificDriftCallback =
        new Dictionary<string, List<Action>>();

    public List<RaycastHit> AllHitsThisFrame => hitsThisFrame;

    public void Awake() {
        ClearAll();
    }

    /// <summary>
    /// Gives every relevant tag a false state and an empty callback list, so the indexers in
    /// DoCallbackHandling always find the key.
    /// </summary>
    private void Regnerate() {
        Constants.pointRelevantTags
            .ForEach(tag => {
                hitTypesCurrent[tag] = false;
                hitTypesLastFrame[tag] = false;
                beginSpecificDriftCallback[tag] = new List<Action>();
                endSpecificDriftCallback[tag] = new List<Action>();
            });
    }

    /// <summary>
    /// Drops every registered callback. hitTypesLastFrame is not cleared here, but Regnerate sets
    /// all of its entries to false.
    /// </summary>
    public void ClearAll() {
        hitsThisFrame.Clear();
        hitTypesCurrent.Clear();
        beginSpecificDriftCallback.Clear();
        endSpecificDriftCallback.Clear();
        Regnerate();
    }

    public void Start() {
        Eventbus.Instance.Suscribe<DestroyEvent>((sender, e) => { ClearAll(); });
    }


    /// <summary>
    /// The order matters: hits are gathered first, then compared with the previous step, and only
    /// then is the current state copied for the next step.
    /// </summary>
    void FixedUpdate() {
        DetermineHitsThisFrame();
        DoCallbackHandling();
        SaveCurrentHitPoints();
    }

    private void SaveCurrentHitPoints() {
        hitTypesLastFrame.Clear();
        hitTypesLastFrame.AddAll(hitTypesCurrent);
    }

    private void DoCallbackHandling() {
        Constants.pointRelevantTags
            .ForEach(tag => { hitTypesCurrent[tag] = AnyHitWithObjectWithTags(tag); });


        Constants.pointRelevantTags
            .ForEach(tag => {
                // This is a rising edge: the tag is hit this step but was not hit last step. The
                // check below is the falling edge.
                if (hitTypesCurrent[tag] && !hitTypesLastFrame[tag]) {
                    beginSpecificDriftCallback[tag]?.ForEach(a => a());
                }

                if (!hitTypesCurrent[tag] && hitTypesLastFrame[tag]) {
                    endSpecificDriftCallback[tag]?.ForEach(a => a());
                }
            });
    }

    private void DetermineHitsThisFrame() {
        hitsThisFrame.Clear();
        float factor = 360f / rays;

        // With 12 rays the step is 30° and 12 casts run. When rays is 0, the step is infinity and
        // only the 0° ray is cast.
        for (float deg = 0; deg < 360; deg += factor) {
            Vector3 forward = transform.forward.normalized;
            // Rotating around world Y turns the object's forward direction by deg about the
            // vertical axis, giving one ray of the ring.
            Vector3 dir = Quaternion.Euler(0, deg, 0) * forward.normalized;

            Debug.DrawLine(transform.position, transform.position + dir * rayLength, Color.black);
            if (Physics.Raycast(transform.position, dir, out RaycastHit hit, rayLength)) {
                hitsThisFrame.Add(hit);
                Debug.DrawLine(transform.position, transform.position + dir * rayLength, Color.red);
            }
        }
    }

    /// <summary>
    /// Throws for tags outside pointRelevantTags, because only those tags are tracked each step.
    /// </summary>
    public void RegisterBeginSpecificCallback(string tag, Action a) {
        if (Constants.pointRelevantTags.Contains(tag)) {
            InternalRegisterCallback(tag, a, beginSpecificDriftCallback);
        }
        else {
            throw new Exception("tag not point relevant");
        }
    }

    public void RegisterEndSpecificCallback(string tag, Action a) {
        if (Constants.pointRelevantTags.Contains(tag)) {
            InternalRegisterCallback(tag, a, endSpecificDriftCallback);
        }
        else {
            throw new Exception("tag not point relevant");
        }
    }

    private void InternalRegisterCallback(string tag, Action a, Dictionary<string, List<Action>> callbackMap) {
        // If the tag has no list yet, a new one is created and stored.
        callbackMap.TryGetValue(tag, out List<Action> callbacks);
        if (callbacks == null) {
            callbacks = new List<Action>();
        }

        callbacks.Add(a);

        callbackMap[tag] = callbacks;
    }


    /// <summary>
    /// Returns true when any ray hit this step has one of the given tags. With no tags passed it
    /// returns false.
    /// </summary>
    public bool AnyHitWithObjectWithTags(params string[] tags) {
        return hitsThisFrame.Any(hit => tags.Contains(hit.transform.gameObject.tag));
    }

    public List<RaycastHit> getAllHitsWithTags(params string[] tags) {
        return hitsThisFrame.Where(hit => tags.Contains(hit.transform.gameObject.tag))
            .ToList();
    }
}
