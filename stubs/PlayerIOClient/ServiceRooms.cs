// Stand-in for the game's server: the service rooms (guest ids, profile records, lobby data with the
// daily reward, Facebook account linking and store payments), answering as the scripts read them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayerIOClient
{
    /// <summary>Sends GuestID("guest" + a number no account has) on join.</summary>
    internal sealed class GuestIDRoom : ServerRoom
    {
        static int lastGuest;

        public override void UserJoined(RoomUser user)
        {
            string id;
            do id = "guest" + (++lastGuest); while (PlayerIO.Accounts.ContainsKey(id));
            user.Send("GuestID", id);
        }
    }

    /// <summary>UpdateRecord(uniqueId, nickname, avatar) -> Success(nickname, avatar), or Failed() for a taken nickname.</summary>
    internal sealed class UpdateRecordRoom : ServerRoom
    {
        public override void GotMessage(RoomUser user, Message message)
        {
            if (message.Type != "UpdateRecord") return;
            string nickname = message.GetString(1);
            int avatar = message.GetInt(2);
            if (GameServer.Table("PlayerObjects").Any(r => r.Key != user.ConnectUserId
                && r.Value.TryGetValue("nickname", out object other) && (string)other == nickname))
            {
                user.Send("Failed");
                return;
            }
            Dictionary<string, object> player = GameServer.PlayerObject(user.ConnectUserId);
            player["nickname"] = nickname;
            player["avatar"] = (long)avatar;
            user.Send("Success", nickname, avatar);
        }
    }

    /// <summary>UpdateDetails -> UpdatedData(coins, handsPlayed, handsWon, bestWonAmount, bestHand, exp, reward, rewardReceived).</summary>
    internal sealed class LobbyRoom : ServerRoom
    {
        const long DailyReward = 1000;

        public override void GotMessage(RoomUser user, Message message)
        {
            if (message.Type != "UpdateDetails") return;
            Dictionary<string, object> player = GameServer.PlayerObject(user.ConnectUserId);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            object lastReward;
            bool received = player.TryGetValue("rewardday", out lastReward) && (string)lastReward == today;
            if (!received)
            {
                player["rewardday"] = today;
                player["coins"] = (long)player["coins"] + DailyReward;
            }
            user.Send("UpdatedData", player["coins"], player["handsplayed"], player["handswon"], player["bestwonamount"],
                player["besthand"], player["exp"], DailyReward.ToString(), received);
        }
    }

    /// <summary>
    /// Joined by the guest with joinData fbId: MergeToken(token). Joined by the Facebook user:
    /// ExistingUser or LinkProfile; LinkProfile(guestId, token) moves the guest's data -> Success, else Error(text).
    /// </summary>
    internal sealed class AccountLinkRoom : ServerRoom
    {
        // token -> { guest's ConnectUserId, Facebook user's ConnectUserId }
        static readonly Dictionary<string, string[]> tokens = new Dictionary<string, string[]>();

        public override void UserJoined(RoomUser user)
        {
            string fbId;
            if (user.JoinData.TryGetValue("fbId", out fbId))
            {
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = new[] { user.ConnectUserId, "fb" + fbId };
                user.Send("MergeToken", token);
            }
            else
            {
                user.Send(GameServer.Exists("PlayerObjects", user.ConnectUserId) ? "ExistingUser" : "LinkProfile");
            }
        }

        public override void GotMessage(RoomUser user, Message message)
        {
            if (message.Type != "LinkProfile") return;
            string token = message.GetString(1);
            string[] link;
            if (!tokens.TryGetValue(token, out link) || link[0] != "simple" + message.GetString(0) || link[1] != user.ConnectUserId)
            {
                user.Send("Error", "The account could not be linked.");
                return;
            }
            tokens.Remove(token);
            foreach (string table in new[] { "PlayerObjects", "Leaderboard" })
            {
                Dictionary<string, Dictionary<string, object>> rows = GameServer.Table(table);
                Dictionary<string, object> row;
                if (rows.TryGetValue(link[0], out row))
                {
                    rows.Remove(link[0]);
                    rows[link[1]] = row;
                }
            }
            user.Send("Success");
        }
    }

    /// <summary>Bought(receipt, signature) -> Status(coins, true) for a redeemed coin pack receipt, else Status(coins, false).</summary>
    internal sealed class PaymentRoom : ServerRoom
    {
        static readonly Dictionary<string, long> packs = new Dictionary<string, long>
        {
            { "coins100k", 100000 }, { "coins250k", 250000 }, { "coins500k", 500000 },
            { "coins1000k", 1000000 }, { "coins2500k", 2500000 }, { "coins5000k", 5000000 }
        };

        public override void GotMessage(RoomUser user, Message message)
        {
            if (message.Type != "Bought") return;
            Dictionary<string, object> player = GameServer.PlayerObject(user.ConnectUserId);
            string productId = Soomla.Store.StoreReceipts.Redeem(message.GetString(0), message.GetString(1));
            long amount = 0;
            bool paid = productId != null && packs.TryGetValue(productId, out amount);
            if (paid) player["coins"] = (long)player["coins"] + amount;
            user.Send("Status", player["coins"], paid);
        }
    }
}
