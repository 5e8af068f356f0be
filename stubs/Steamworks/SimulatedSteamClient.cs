// Stand-in for the Steam client, which can't be had here: the one in-memory state of the simulated
// client, which the Steamworks.NET stand-ins read and change. Tests and the example set it as a real
// client would be, and may post callbacks of their own (a join request, a server connect).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Steamworks
{
    public static class SimulatedSteamClient
    {
        public class User
        {
            public ulong ID;
            public string Name;
            public EFriendFlags Relationship;
            internal bool LookedUp;

            /// <summary>A friend's name is known here, another user's once looked up.</summary>
            internal bool NameKnown => LookedUp || Relationship == EFriendFlags.k_EFriendFlagImmediate;
        }

        public class Clan
        {
            public ulong ID;
            public string Name;
            public HashSet<ulong> Members = new HashSet<ulong>();
        }

        /// <summary>The app the client runs; Invalid when it runs none.</summary>
        public static AppId_t RunningApp;
        public static CSteamID UserID;
        public static string PersonaName;
        public static bool LoggedOn;
        public static List<User> Users;
        public static List<Clan> Clans;
        public static Dictionary<string, bool> Achievements;
        public static Dictionary<string, int> Stats;
        public static string Language;
        public static string BetaBranch;
        public static string LaunchCommandLine;
        public static bool OnSteamDeck;
        public static bool InBigPicture;
        /// <summary>The words the text filter masks.</summary>
        public static List<string> FilteredWords;
        /// <summary>The text the user will type into the gamepad keyboard; null cancels it.</summary>
        public static string GamepadText;
        /// <summary>The page the overlay shows; null while it is closed.</summary>
        public static string OverlayPage;
        public static Dictionary<string, string> RichPresence;
        /// <summary>DLC app IDs the user owns; only a test's own call may add one.</summary>
        public static HashSet<uint> OwnedDLC;
        /// <summary>Handles of the auth tickets that are not cancelled.</summary>
        public static HashSet<uint> AuthTickets;

        internal static SteamAPIWarningMessageHook_t WarningHook;
        internal static byte[] EncryptedAppTicket;
        internal static string EnteredGamepadText;
        internal static readonly HashSet<string> UnstoredAchievements = new HashSet<string>();
        private static readonly object Gate = new object();
        private static readonly Queue<object> Pending = new Queue<object>();
        private static readonly List<(object Owner, Action<object> Handler)> Listeners = new List<(object, Action<object>)>();
        private static readonly Dictionary<object, (ulong Call, Action<object> Handler)> Waiting = new Dictionary<object, (ulong, Action<object>)>();
        private static readonly Dictionary<ulong, object> CallResults = new Dictionary<ulong, object>();
        private static ulong _lastHandle;

        static SimulatedSteamClient() => Reset();

        /// <summary>A client that runs no app, with nobody logged on, and nothing pending.</summary>
        public static void Reset()
        {
            RunningApp = AppId_t.Invalid;
            UserID = CSteamID.Nil;
            PersonaName = null;
            LoggedOn = false;
            Users = new List<User>();
            Clans = new List<Clan>();
            Achievements = new Dictionary<string, bool>();
            Stats = new Dictionary<string, int>();
            Language = BetaBranch = LaunchCommandLine = GamepadText = OverlayPage = null;
            OnSteamDeck = InBigPicture = false;
            FilteredWords = new List<string>();
            RichPresence = new Dictionary<string, string>();
            OwnedDLC = new HashSet<uint>();
            AuthTickets = new HashSet<uint>();
            WarningHook = null;
            EncryptedAppTicket = null;
            UnstoredAchievements.Clear();
            Shutdown();
        }

        /// <summary>Queues a callback that the game receives on its next SteamAPI.RunCallbacks.</summary>
        public static void Post(object callback)
        {
            lock (Gate)
            {
                Pending.Enqueue(callback);
            }
        }

        internal static User FindUser(ulong id) => Users.FirstOrDefault(user => user.ID == id);

        internal static void Warn(string message) => WarningHook?.Invoke(1, new StringBuilder(message));

        internal static ulong NewHandle()
        {
            lock (Gate)
            {
                return ++_lastHandle;
            }
        }

        /// <summary>Starts an asynchronous call whose result reaches its CallResult through RunCallbacks.</summary>
        internal static SteamAPICall_t Complete(object result)
        {
            var call = NewHandle();
            lock (Gate)
            {
                CallResults[call] = result;
            }
            return new SteamAPICall_t(call);
        }

        internal static void Listen(object owner, Action<object> handler)
        {
            lock (Gate)
            {
                Listeners.Add((owner, handler));
            }
        }

        internal static void Await(object owner, ulong call, Action<object> handler)
        {
            lock (Gate)
            {
                Waiting[owner] = (call, handler);
            }
        }

        internal static void Unregister(object owner)
        {
            lock (Gate)
            {
                Listeners.RemoveAll(listener => listener.Owner == owner);
                Waiting.Remove(owner);
            }
        }

        /// <summary>Runs the handlers of every queued callback and finished call, in order, on this thread.</summary>
        internal static void RunCallbacks()
        {
            var work = new List<Action>();
            lock (Gate)
            {
                while (Pending.Count > 0)
                {
                    var callback = Pending.Dequeue();
                    work.AddRange(Listeners.Select(listener => (Action) (() => listener.Handler(callback))));
                }
                foreach (var waiting in Waiting.ToList())
                {
                    if (CallResults.TryGetValue(waiting.Value.Call, out var result))
                    {
                        CallResults.Remove(waiting.Value.Call);
                        Waiting.Remove(waiting.Key);
                        work.Add(() => waiting.Value.Handler(result));
                    }
                }
            }
            work.ForEach(action => action());
        }

        internal static void Shutdown()
        {
            lock (Gate)
            {
                Pending.Clear();
                Listeners.Clear();
                Waiting.Clear();
                CallResults.Clear();
            }
        }
    }
}
