/*
 * Lets an AI car drop an oil slick behind itself, with a set chance, when a player car enters its
 * trigger. It then blocks further drops until five seconds of play have passed.
 */
using UnityEngine;

public class SpawnOilBehavior : MonoBehaviour
{
    [SerializeField]
    private float spawnChance = 0.5f;

    [SerializeField]
    private GameObject oil = null;

    private EnvironmentManager envMan;
    const float timeOut = 5000f;
    private float accu;
    private bool spawned = false;

    // Start is called before the first frame update
    void Start()
    {
        envMan = FindObjectOfType<EnvironmentManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!spawned) return;
        if (!GetComponent<AICarBehavior>().Play) return;
        // The timer runs in milliseconds, and only while an oil slick is spawned and Play is true,
        // so 5000 equals 5 s of active play.
        accu += Time.deltaTime * 1000f;
        if (accu >= timeOut)
        {
            accu = 0f;
            spawned = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("PlayerCar")) return;
        var track = envMan.EnvObject;
        if (!track) return;
        if (spawned) return;

        if (Random.value <= spawnChance)
        {

            // Places the oil 4 units behind the car, with its height then fixed at 0.01.
            var pos = (-transform.forward * 4f) + transform.position + new Vector3(0, 0.01f, 0);

            pos.y = 0.01f;


            var rot = Quaternion.Euler(90.0f, Random.value * 360.0f, 0.0f);

            Instantiate(oil, pos, rot, track.transform);
            spawned = true;

        }

    }
}
