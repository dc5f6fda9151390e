/*
 * Plays sounds for bus events: Start maps event types to clips from the serialized list, then
 * plays the mapped clip on the AudioSource each time a MultiplierIncreasedEvent arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField]
    private List<SoundData> sounds = null;

    private Dictionary<System.Type, AudioClip> soundMap;
    private AudioSource source;

    // Start is called before the first frame update
    void Start()
    {
        soundMap = new Dictionary<System.Type, AudioClip>();
        source = GetComponent<AudioSource>();

        foreach (var item in sounds)
        {
            // Two entries naming the same type make Add throw.
            soundMap.Add(System.Type.GetType(item.type), item.clip);
        }

        Eventbus.Instance.Suscribe<MultiplierIncreasedEvent>((sender, @event) =>
        {
            source.PlayOneShot(soundMap[typeof(MultiplierIncreasedEvent)]);
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
