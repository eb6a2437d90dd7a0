// Stand-in for the game's server: the table rooms "PokerRoom" (private tables) and
// "PokerTournamentRoom", speaking the messages Game.cs and Tournament.cs read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayerIOClient
{
    internal sealed class PokerTableRoom : ServerRoom
    {
        const int WAITING = 0, PLAYING = 1, STARTING = 2, ENDING = 3;
        const int HANDS_PER_BLIND = 5;
        static readonly Random random = new Random();
        static int botCount;

        class TablePlayer
        {
            public object Id;
            public string Uid;
            public RoomUser User;       // null for a stand-in opponent
            public int SeatNo = -1, Chips, Bet, Won;
            public bool Acted, Late;
            public int[] Hole;
            public long Score;
            public int[] Best;
        }

        readonly bool tournament;
        bool isPrivate;
        int nextNum = 1, bigBlind, blindHands, state, round, dealerSeat = -1, turnSeat, currentBet, pot, moveNo;
        readonly List<TablePlayer> people = new List<TablePlayer>();
        List<TablePlayer> dealt = new List<TablePlayer>(), active = new List<TablePlayer>();
        readonly List<int> board = new List<int>();
        List<int> deck;

        public PokerTableRoom(bool tournament)
        {
            this.tournament = tournament;
        }

        /// <summary>Private tables from POKER_PRIVATE_TABLES, "code:seats:speed:tier" entries separated by commas.</summary>
        public static IEnumerable<ServerRoom> PrivateTables()
        {
            string setting = Environment.GetEnvironmentVariable("POKER_PRIVATE_TABLES") ?? "";
            foreach (string entry in setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Trim().Split(':');
                PokerTableRoom room = new PokerTableRoom(false) { Id = f[0], RoomType = "PokerRoom", isPrivate = true };
                room.RoomData["seats"] = f[1];
                room.RoomData["speed"] = f[2];
                room.RoomData["tier"] = f[3];
                yield return room;
            }
        }

        public override int MaxUsers => Seats;

        int Setting(string key, int fallback)
        {
            string text;
            int value;
            return RoomData != null && RoomData.TryGetValue(key, out text) && int.TryParse(text, out value) ? value : fallback;
        }

        int Seats => Setting("seats", tournament ? 9 : 5);
        double MoveTime => Setting("speed", 0) == 0 ? 15 : 30;

        int BigBlind
        {
            get
            {
                if (bigBlind == 0)
                {
                    bigBlind = 40;
                    for (int i = Setting("tier", 0); i > 0; i--) bigBlind *= 10;
                }
                return bigBlind;
            }
        }

        TablePlayer Turn => active.Find(p => p.SeatNo == turnSeat);

        #region Room events
        public override void UserJoined(RoomUser user)
        {
            if (isPrivate) user.Send("RoomData", RoomData["speed"], RoomData["seats"], RoomData["tier"]);
        }

        public override void GotMessage(RoomUser user, Message message)
        {
            TablePlayer p = people.Find(x => x.User == user);
            if (p == null)
            {
                if (message.Type == "Ready") Ready(user);
                return;
            }
            switch (message.Type)
            {
                case "TakeSeat":
                    TakeSeat(p, message.GetInt(0), message.GetInt(1));
                    break;

                case "LeaveSeat":
                    if (p.SeatNo >= 0) Unseat(p);
                    TryStart();
                    break;

                case "Chat":
                    All("Chat", p.Id, message.GetString(0));
                    break;

                case "Check":
                case "Call":
                case "Raise":
                case "Fold":
                    if (state == PLAYING && Turn == p) Move(p, message.Type, message.Type == "Raise" ? message.GetInt(0) : 0);
                    break;
            }
        }

        public override void UserLeft(RoomUser user)
        {
            TablePlayer p = people.Find(x => x.User == user);
            if (p == null) return;
            people.Remove(p);
            if (p.SeatNo >= 0) Unseat(p);
            All("UserLeft", p.Id);
            TryStart();
        }
        #endregion

        #region Seats
        void Ready(RoomUser user)
        {
            TablePlayer p = new TablePlayer { Uid = user.ConnectUserId, User = user, Late = tournament && state == PLAYING };
            p.Id = tournament ? nextNum++ : p.Uid;
            foreach (TablePlayer other in people)
            {
                if (other.User != null) other.User.Send("UserJoined", p.Id, p.Uid);
            }
            people.Add(p);
            user.Send("Welcome", p.Id, p.Uid, BigBlind);
            string list = string.Join(",", people.Select(x => x.Id + ":" + x.Uid + ":" + x.SeatNo + ":" + x.Chips));
            if (state != PLAYING)
            {
                user.Send("GameStatus", list, state);
                return;
            }
            int collected = pot - dealt.Sum(x => x.Bet);
            string stacks = string.Join(",", Enumerable.Range(0, Seats).Select(s => dealt.Where(x => x.SeatNo == s).Sum(x => x.Bet)));
            user.Send("GameStatus", list, state, round, active.IndexOf(Turn), string.Join(",", active.Select(x => x.Id)),
                string.Join(",", board), collected > 0 ? collected.ToString() : "", stacks);
        }

        void TakeSeat(TablePlayer p, int seat, int amount)
        {
            if (p.SeatNo >= 0) return;
            if (people.Exists(x => x.SeatNo == seat))
            {
                p.User.Send("SeatTaken");
                return;
            }
            Dictionary<string, object> row = GameServer.PlayerObject(p.Uid);
            if (amount < BigBlind * 10 || amount > BigBlind * 200 || amount > Number(row, "coins"))
            {
                p.User.Send("InvalidBuyIn");
                return;
            }
            row["coins"] = Number(row, "coins") - amount;
            Sit(p, seat, amount);
            TryStart();
        }

        void Sit(TablePlayer p, int seat, int amount)
        {
            p.SeatNo = seat;
            p.Chips = amount;
            All("TookSeat", p.Id, seat, amount);
        }

        /// <summary>Stands a player up, handing their chips back; a hand in play goes on without them.</summary>
        void Unseat(TablePlayer p)
        {
            bool inHand = active.Remove(p) && state == PLAYING;
            bool wasTurn = p.SeatNo == turnSeat;
            All("LeftSeat", p.Id);
            if (p.User != null) AddCoins(p.Uid, p.Chips);
            p.SeatNo = -1;
            p.Chips = 0;
            p.Bet = 0;
            if (!inHand) return;
            if (active.Count == 1) EndByFold();
            else if (wasTurn) Advance();
        }

        void AddBot(int chips)
        {
            TablePlayer bot = new TablePlayer { Uid = "simplebot" + (++botCount) };
            bot.Id = tournament ? nextNum++ : bot.Uid;
            Dictionary<string, object> row = GameServer.PlayerObject(bot.Uid);
            row["nickname"] = "Bot" + botCount;
            row["avatar"] = (long)(botCount % 2);
            All("UserJoined", bot.Id, bot.Uid);
            people.Add(bot);
            Sit(bot, Enumerable.Range(0, Seats).First(s => !people.Exists(x => x.SeatNo == s)), chips);
        }

        void RemoveBot(TablePlayer bot)
        {
            people.Remove(bot);
            Unseat(bot);
            All("UserLeft", bot.Id);
        }
        #endregion

        #region Hands
        /// <summary>While waiting: gives a lone human a stand-in opponent (and sends it away when no human is left), then starts a hand when two players have chips.</summary>
        void TryStart()
        {
            if (state != WAITING) return;
            List<TablePlayer> seated = people.Where(x => x.SeatNo >= 0).ToList();
            if (!seated.Exists(x => x.User != null))
            {
                foreach (TablePlayer bot in seated) RemoveBot(bot);
            }
            else if (seated.Count == 1 && seated[0].Chips > 0)
            {
                AddBot(seated[0].Chips);
            }
            if (people.Count(x => x.SeatNo >= 0 && x.Chips > 0) < 2) return;
            foreach (TablePlayer p in people) p.Late = false;
            state = STARTING;
            if (tournament) All("StartingRound", BigBlind, BigBlind * 200, people.Sum(x => x.Chips));
            else All("StartingRound");
            Schedule(5, BeginHand);
        }

        void BeginHand()
        {
            if (state != STARTING) return;
            List<TablePlayer> list = people.Where(x => x.SeatNo >= 0 && x.Chips > 0).OrderBy(x => x.SeatNo).ToList();
            if (list.Count < 2)
            {
                state = WAITING;
                All("StopRoundStart");
                TryStart();
                return;
            }
            if (tournament && ++blindHands > HANDS_PER_BLIND)
            {
                blindHands = 1;
                bigBlind = BigBlind * 2;
                All("BlindIncreased", bigBlind);
            }
            int d = Math.Max(0, list.FindIndex(x => x.SeatNo > dealerSeat));
            dealerSeat = list[d].SeatNo;
            TablePlayer small = list[list.Count == 2 ? d : (d + 1) % list.Count];
            TablePlayer big = list[(list.IndexOf(small) + 1) % list.Count];

            deck = Enumerable.Range(0, 52).OrderBy(x => random.Next()).ToList();
            board.Clear();
            pot = 0;
            round = 0;
            foreach (TablePlayer p in list)
            {
                p.Hole = new[] { Draw(), Draw() };
                p.Bet = p.Won = 0;
                p.Acted = false;
            }
            dealt = list;
            active = new List<TablePlayer>(list);
            Put(small, BigBlind / 2);
            Put(big, BigBlind);
            currentBet = BigBlind;
            state = PLAYING;

            TablePlayer first = NextActor(big.SeatNo);
            turnSeat = (first ?? big).SeatNo;
            All("RoundStarted", string.Join(",", list.Select(x => x.Id)), dealerSeat, active.IndexOf(first ?? big), small.SeatNo, big.SeatNo);
            foreach (TablePlayer p in list)
            {
                if (p.User != null) p.User.Send("Hand", p.Hole[0], p.Hole[1]);
            }
            if (first == null) EndStreet();
            else StartClock();
        }

        int Draw()
        {
            int card = deck[0];
            deck.RemoveAt(0);
            return card;
        }

        void Put(TablePlayer p, int amount)
        {
            amount = Math.Min(amount, p.Chips);
            p.Chips -= amount;
            p.Bet += amount;
            pot += amount;
        }

        /// <summary>Starts the move clock of the player whose turn it is; a stand-in checks or calls after a second.</summary>
        void StartClock()
        {
            int move = ++moveNo;
            TablePlayer p = Turn;
            if (p.User == null) Schedule(1, () => { if (moveNo == move) Move(p, "Check", 0); });
            Schedule(MoveTime, () =>
            {
                if (moveNo != move) return;
                moveNo++;
                Play("Timeout", p.Id);
                active.Remove(p);
                Advance();
            });
        }

        void Move(TablePlayer p, string type, int total)
        {
            moveNo++;
            p.Acted = true;
            if (type == "Check" && p.Bet < currentBet) type = "Call";
            switch (type)
            {
                case "Check":
                    Play("Check", p.Id);
                    break;

                case "Call":
                    Put(p, currentBet - p.Bet);
                    Play("Call", p.Id, p.Chips, p.Bet);
                    break;

                case "Raise":
                    // A bet is capped at what another player in the hand can match.
                    total = Math.Min(total, Math.Min(p.Bet + p.Chips, active.Where(x => x != p).Max(x => x.Bet + x.Chips)));
                    if (total <= currentBet) goto case "Call";
                    int raiseBy = total - currentBet;
                    currentBet = total;
                    Put(p, total - p.Bet);
                    foreach (TablePlayer x in active) x.Acted = x == p;
                    Play("Raise", p.Id, p.Chips, p.Bet, raiseBy);
                    break;

                case "Fold":
                    Play("Fold", p.Id);
                    active.Remove(p);
                    break;
            }
            Advance();
        }

        void Advance()
        {
            if (active.Count == 1)
            {
                EndByFold();
                return;
            }
            TablePlayer next = NextActor(turnSeat);
            if (next == null)
            {
                EndStreet();
                return;
            }
            turnSeat = next.SeatNo;
            Play("NextTurn", active.IndexOf(next));
            StartClock();
        }

        /// <summary>The next player after seat from who has chips and has yet to act or match the bet.</summary>
        TablePlayer NextActor(int from)
        {
            for (int i = 1; i <= Seats; i++)
            {
                TablePlayer p = active.Find(x => x.SeatNo == (from + i) % Seats);
                if (p != null && p.Chips > 0 && (!p.Acted || p.Bet < currentBet)) return p;
            }
            return null;
        }

        /// <summary>Moves the bets into the pot and deals the next street; with fewer than two able to bet, the board is run out.</summary>
        void EndStreet()
        {
            Collect();
            if (round == 3)
            {
                Showdown();
                return;
            }
            round++;
            for (int i = round == 1 ? 3 : 1; i > 0; i--) board.Add(Draw());
            TablePlayer first = active.Count(x => x.Chips > 0) > 1 ? NextActor(dealerSeat) : null;
            Play("NextRound", round, active.IndexOf(first));
            if (round == 1) Play("FlopCards", board[0], board[1], board[2]);
            else if (round == 2) Play("TurnCard", board[3]);
            else Play("RiverCard", board[4]);
            if (first == null)
            {
                EndStreet();
                return;
            }
            turnSeat = first.SeatNo;
            StartClock();
        }

        void Collect()
        {
            string ops = string.Join(";", dealt.Where(x => x.Bet > 0).Select(x => "1:" + x.SeatNo + ":" + x.Bet));
            if (ops != "") Play("PotOps", ops);
            foreach (TablePlayer p in dealt)
            {
                p.Bet = 0;
                p.Acted = false;
            }
            currentBet = 0;
        }

        void EndByFold()
        {
            Collect();
            TablePlayer winner = active[0];
            Play("PotWon", 0, winner.Id, pot, -1, -1, -1, -1, -1, "");
            winner.Chips += winner.Won = pot;
            EndHand(false);
        }

        void Showdown()
        {
            Play("HoleCards", string.Join(";", active.Select(x => x.Id + "," + x.Hole[0] + "," + x.Hole[1])));
            foreach (TablePlayer p in active) p.Score = HandEvaluator.Best(p.Hole.Concat(board).ToArray(), out p.Best);
            long top = active.Max(x => x.Score);
            List<TablePlayer> winners = active.Where(x => x.Score == top).ToList();
            int share = pot / winners.Count, excess = pot % winners.Count;
            if (winners.Count == 1)
            {
                int[] best = winners[0].Best;
                Play("PotWon", 0, winners[0].Id, pot, best[0], best[1], best[2], best[3], best[4], HandEvaluator.Name(top));
            }
            else
            {
                Play("PotDraw", 0, share, string.Join(";", winners.Select(x => x.Id)), excess, winners[0].Id);
            }
            foreach (TablePlayer w in winners) w.Chips += w.Won = share + (w == winners[0] ? excess : 0);
            EndHand(true);
        }

        /// <summary>Records the hand in PlayerObjects and Leaderboard, ends a tournament with one player holding every chip, and stands the broke up before the next hand.</summary>
        void EndHand(bool showdown)
        {
            moveNo++;
            state = ENDING;
            object value;
            foreach (TablePlayer p in dealt.Where(x => x.User != null))
            {
                Dictionary<string, object> row = GameServer.PlayerObject(p.Uid);
                row["handsplayed"] = Number(row, "handsplayed") + 1;
                row["exp"] = Number(row, "exp") + (p.Won > 0 ? 2 : 1);
                if (p.Won == 0) continue;
                row["handswon"] = Number(row, "handswon") + 1;
                row["bestwonamount"] = Math.Max(Number(row, "bestwonamount"), p.Won);
                string old = row.TryGetValue("besthand", out value) ? value as string : null;
                if (showdown && (string.IsNullOrEmpty(old) || HandEvaluator.Score(old.Split(':').Select(int.Parse).ToArray()) < p.Score))
                {
                    row["besthand"] = string.Join(":", p.Best.Select(i => i < 2 ? p.Hole[i] : board[i - 2]));
                }
                Dictionary<string, object> entry = GameServer.Row("Leaderboard", p.Uid);
                entry["winamount"] = Number(entry, "winamount") + p.Won;
            }
            foreach (TablePlayer p in people.Where(x => x.SeatNo >= 0 && x.Chips == 0 && x.User != null)) p.User.Send("OutOfMoney");

            List<TablePlayer> holders = people.Where(x => x.SeatNo >= 0 && x.Chips > 0).ToList();
            if (tournament && holders.Count == 1)
            {
                TablePlayer winner = holders[0];
                All("Tournament Over", winner.Id, winner.Chips);
                if (winner.User != null) AddCoins(winner.Uid, winner.Chips);
                winner.Chips = 0;
                bigBlind = blindHands = 0;
            }
            Schedule(4, () =>
            {
                foreach (TablePlayer p in people.Where(x => x.SeatNo >= 0 && x.Chips == 0).ToList())
                {
                    if (p.User == null) RemoveBot(p);
                    else Unseat(p);
                }
                state = WAITING;
                TryStart();
            });
        }
        #endregion

        #region Helpers
        void All(string type, params object[] args)
        {
            foreach (TablePlayer p in people.ToArray())
            {
                if (p.User != null) p.User.Send(type, args);
            }
        }

        /// <summary>Like All, but not to a tournament player who came in during this hand (Tournament.cs keeps no hand state for them).</summary>
        void Play(string type, params object[] args)
        {
            foreach (TablePlayer p in people.ToArray())
            {
                if (p.User != null && !p.Late) p.User.Send(type, args);
            }
        }

        static long Number(Dictionary<string, object> row, string key)
        {
            object value;
            return row.TryGetValue(key, out value) && value != null ? Convert.ToInt64(value) : 0;
        }

        static void AddCoins(string uid, int amount)
        {
            Dictionary<string, object> row = GameServer.PlayerObject(uid);
            row["coins"] = Number(row, "coins") + amount;
        }
        #endregion
    }

    /// <summary>Hold'em hand ranking; a card's rank is card % 13 (0 = two, 12 = ace) and its suit card / 13.</summary>
    internal static class HandEvaluator
    {
        static readonly string[] names = { "High Card", "One Pair", "Two Pair", "Three of a Kind", "Straight", "Flush", "Full House", "Four of a Kind", "Straight Flush" };

        /// <summary>Five cards' strength: the category, then the deciding ranks, four bits each.</summary>
        public static long Score(int[] five)
        {
            int[] count = new int[13];
            foreach (int c in five) count[c % 13]++;
            bool flush = five.All(c => c / 13 == five[0] / 13);
            List<int> order = Enumerable.Range(0, 13).Where(r => count[r] > 0).OrderByDescending(r => count[r]).ThenByDescending(r => r).ToList();
            int high = -1;
            if (order.Count == 5 && order[0] - order[4] == 4) high = order[0];
            else if (order.Count == 5 && order[0] == 12 && order[1] == 3) high = 3;

            int category;
            if (high >= 0)
            {
                category = flush ? 8 : 4;
                order = new List<int> { high };
            }
            else if (flush) category = 5;
            else if (count[order[0]] == 4) category = 7;
            else if (count[order[0]] == 3) category = order.Count == 2 ? 6 : 3;
            else if (count[order[0]] == 2) category = order.Count == 3 ? 2 : 1;
            else category = 0;

            long score = category;
            for (int i = 0; i < 5; i++) score = score * 16 + (i < order.Count ? order[i] + 1 : 0);
            return score;
        }

        /// <summary>The best five of seven cards; positions gets their indexes into seven.</summary>
        public static long Best(int[] seven, out int[] positions)
        {
            long best = -1;
            positions = null;
            for (int a = 0; a < 7; a++)
            {
                for (int b = a + 1; b < 7; b++)
                {
                    int[] five = Enumerable.Range(0, 7).Where(i => i != a && i != b).ToArray();
                    long score = Score(five.Select(i => seven[i]).ToArray());
                    if (score > best)
                    {
                        best = score;
                        positions = five;
                    }
                }
            }
            return best;
        }

        public static string Name(long score)
        {
            return names[score >> 20];
        }
    }
}
