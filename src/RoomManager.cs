/*
 * Each method passes its arguments on to client.Multiplayer unchanged. Only PollRoomList wraps the
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// Room calls over client.Multiplayer, in one place for every script.
/// </summary>
public class RoomManager
{
    /// <summary>
    /// PlayerIO creates the room if none exists with roomId and then joins it.
    /// </summary>
    public static void CreateJoinRoom(Client client, string roomId, string roomType, bool visible,
                                      Dictionary<string, string> roomData, Dictionary<string, string> joinData,
                                      Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
    {
        client.Multiplayer.CreateJoinRoom(roomId, roomType, visible, roomData, joinData, successCallback, errorCallback);
    }

    public static void JoinRoom(Client client, string roomId, Dictionary<string, string> joinData,
                                Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
    {
        client.Multiplayer.JoinRoom(roomId, joinData, successCallback, errorCallback);
    }

    /// <summary>
    /// Hands only the room id to successCallback and does not join the room; a JoinRoom call must
    /// follow to get a Connection.
    /// </summary>
    public static void CreateRoom(Client client, string roomId, string roomType, bool visible,
                                  Dictionary<string, string> roomData,
                                  Callback<string> successCallback, Callback<PlayerIOError> errorCallback)
    {
        client.Multiplayer.CreateRoom(roomId, roomType, visible, roomData, successCallback, errorCallback);
    }

    /// <summary>
    /// Lists rooms of roomType matching criteria; the answer is dropped once owner is destroyed.
    /// </summary>
    public static void PollRoomList(MonoBehaviour owner, Client client, string roomType, Dictionary<string, string> criteria,
                                    Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
    {
        // The two zeros fill ListRooms' result limit and result offset.
        client.Multiplayer.ListRooms(roomType, criteria, 0, 0,
            delegate (RoomInfo[] rooms)
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so a reply that arrives after the owner is gone is dropped instead of reaching
                // dead objects.
                if (owner != null)
                    successCallback(rooms);
            },
            delegate (PlayerIOError error)
            {
                // Errors get the same check, so neither callback runs for a destroyed owner.
                if (owner != null)
                    errorCallback(error);
            });
    }
}
