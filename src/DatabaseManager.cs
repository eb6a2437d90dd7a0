/*
 * Static wrappers around PlayerIO BigDB loads that turn each asynchronous result into one callback
 * value, using sentinels instead of exceptions. GetUserDetails gives the object or null.
 * RetrieveLocalPlayerWinAmount gives 0 when no row exists and -1 on a request error.
 * RetrieveLeaderboard gives the array or null. Every callback is optional and is checked for null
 * before it is invoked.
 */
using UnityEngine;
using Parse;
using System;
using PlayerIOClient;

public class DatabaseManager
{
    public static void GetUserDetails(Client client, string key, Callback<DatabaseObject> callback)
    {
        Debug.Log("Getting data for " + key);

        // A missing record and a load error both reach the callback as null, so callers cannot
        // tell the two apart.
        client.BigDB.Load(Constants.PLAYER_TABLE_NAME, key,
            delegate (DatabaseObject result)
            {
                if (result != null)
                {
                    if (callback != null)
                    {
                        callback(result);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(null);
                    }
                }
            },
            delegate (PlayerIOError playerIOError)
            {
                Debug.Log("GetUserDetails: " + playerIOError);
                if (callback != null)
                {
                    callback(null);
                }
            });
    }

    public static void RetrieveLocalPlayerWinAmount(Client client, Callback<long> callback)
    {
        var uid = PlayerProfile.UniqueId;

        // Guest ids get a "simple" prefix before the lookup, so the id "guest42" is loaded from
        // the leaderboard table as "simpleguest42".
        if (uid.StartsWith("guest"))
        {
            uid = "simple" + uid;
        }

        client.BigDB.Load(Constants.LEADERBOARD_TABLE_NAME, uid,
            delegate (DatabaseObject result)
            {
                if (callback != null)
                {
                    if (result != null)
                    {
                        // A row without a winamount field also reports 0, the same as a missing
                        // row.
                        callback(result.GetLong("winamount", 0));
                    }
                    else
                    {
                        callback(0);
                    }
                }
            },
            delegate (PlayerIOError playerIOError)
            {
                Debug.Log("PlayerIOError: " + playerIOError.Message);
                if (callback != null)
                {
                    callback(-1);
                }
            });
    }

    public static void RetrieveLeaderboard(Client client, int maxLimit, Callback<DatabaseObject[]> callback = null)
    {
        // Loads up to maxLimit rows in the order of the "Amount" index. The three nulls leave the
        // index path and the start and stop bounds open, so no range filter applies.
        client.BigDB.LoadRange(Constants.LEADERBOARD_TABLE_NAME, "Amount", null, null, null, maxLimit, (DatabaseObject[] scoreList) =>
                               {
            if (callback != null)
            {
                callback(scoreList);
            }
        }, (PlayerIOError playerIOError) =>
                               {
            Debug.Log("Leaderboard Error: " + playerIOError.Message);
            if (callback != null)
            {
                callback(null);
            }
        });
    }
}
