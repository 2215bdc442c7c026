/*
 * Caches a per-level count fetched from GameSparks by sending a log event once the player is
 * authenticated. The reply's script data holds one COMPLETED_ entry per level, and these are read
 * into a dictionary that GetPlayerCountForLevel serves, with 0 for anything absent.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class LeaderboardController : MonoBehaviour
{
    public System.Action LeaderboardRefreshed;

    public bool loaded = false;

    Dictionary<string, int> completed = new Dictionary<string, int>();

    void OnEnable()
    {
        GS.GameSparksAuthenticated += HandleGameSparksUserAuthenticated;
    }

    void OnDisable()
    {
        GS.GameSparksAuthenticated -= HandleGameSparksUserAuthenticated;
    }

    void Awake()
    {
        // Handles authentication that finished before this object existed; later authentications
        // arrive through the OnEnable subscription.
        if(GS.Authenticated)
        {
            HandleGameSparksUserAuthenticated(null);
        }
    }


    void HandleGameSparksUserAuthenticated(string playerId)
    {
        RefreshLeaderboards();
    }

    public void RefreshLeaderboards()
    {
        new LogEventRequest().SetEventKey("GET_LEVEL_COMPLETED_COUNT").Send((response) =>
        {
            if (!response.HasErrors)
            {
                for (int i = 1; i <= Singleton<MyApplication>.Instance.levelsAvailable; i++)
                {
                    int? value = response.ScriptData.GetInt("COMPLETED_" + i);
                    // A level missing from the reply is stored as 0, so every level from 1 to
                    // levelsAvailable gets a key.
                    completed["COMPLETED_" + i] = value.HasValue ? value.Value : 0;
                }

                // True whenever at least one level is available, since the loop above adds a key
                // per level.
                if (completed.Count > 0)
                {
                    loaded = true;
                }

                if (LeaderboardRefreshed != null)
                {
                    LeaderboardRefreshed();
                }
            }
            else
            {
                // On error, the previous counts and loaded flag are kept and no refresh event
                // fires.
                Debug.Log("Error Loading Level Completed Count...");
            }
        });
    }

    public int GetPlayerCountForLevel(int Level)
    {
        if(completed.ContainsKey("COMPLETED_" + Level))
        {
            return completed["COMPLETED_" + Level];
        }

        return 0;
    }
}
