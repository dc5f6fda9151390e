/*
 * Keeps a running total score for each player, indexed by player number, and writes each total
 * into the matching UI text every frame. The event subscriptions set up in Start fill and reset
 * two parallel lists, players and scores, which must stay aligned by index. Spawn events append a
 * player with score 0. A start-driving event replaces the player list, but zeroes the scores only
 * on the first such event after a start request. Stash and pickup events add points to a player's
 * total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ScoreManager : MonoBehaviour
{
    private bool first = true;
    [SerializeField]
    private List<Text> scoreTexts = null;
    private List<GameObject> players;
    private List<float> scores;
    private bool challengeMode;


    private void Start()
    {
        var playerCount = FindObjectOfType<PlayerManager>().GetPlayerCount();
        players = new List<GameObject>();
        scores = new List<float>();

        Eventbus.Instance.Suscribe<PlayerSpawnedEvent>((sender, e) =>
        {
            // In challenge mode, spawns beyond the player count are ignored; with 2 players, for
            // example, a third spawn event adds nothing.
            if (challengeMode)
            {
                if (players.Count >= playerCount)
                {
                    return;
                }
            }
            players.Add(e.GetPlayer);
            scores.Add(0);
        });

        Eventbus.Instance.Suscribe<StartDrivingEvent>((sender, @event) =>
        {
            players.Clear();
            players.AddRange(@event.Players.Select(behavior => behavior.gameObject));

            if (first)
            {
                scores.Clear();

                for (int i = 0; i < @event.Players.Count; i++)
                {
                    scores.Add(0);
                }

                first = false;
            }
        });

        Eventbus.Instance.Suscribe<PointsStashEvent>((sender, e) =>
        {
            AddToTotalScore(e.GetGameObject.GetComponent<CarBehavior>().GetPlayerNumber());
        });

        Eventbus.Instance.Suscribe<PickUpCollectedEvent>((sender, e) =>
        {
            AddToTotalScore(e.GetPlayer.GetComponent<CarBehavior>().GetPlayerNumber(), 10000);
        });

        Eventbus.Instance.Suscribe<StartRequestedEvent>((sender, e) =>
        {
            challengeMode = e.IsChallengeMode;
            players.Clear();
            scores.Clear();
            first = true;
        });

        Eventbus.Instance.Suscribe<DestroyEvent>((sender, e) =>
        {
            players.Clear();
        });
    }

    private void Update()
    {
        for (int i = 0; i < players.Count; i++)
        {
            scoreTexts[i].text = scores[i].ToString();
        }
    }

    public List<float> GetScores()
    {
        return scores;
    }

    public void AddToTotalScore(int playerNumber)
    {
        // Adds the player's current Score component value to the total; playerNumber must be a
        // valid index into both lists.
        scores[playerNumber] += players[playerNumber].GetComponent<Score>().currentScore;
    }

    public void AddToTotalScore(int playerNumber, int score)
    {
        scores[playerNumber] += score;
    }
}
