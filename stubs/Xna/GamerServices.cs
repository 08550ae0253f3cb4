// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices sign-in and Guide: one gamer signed in on pad one; the game stays in trial mode unless a test turns SimulateTrialMode off.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(new List<SignedInGamer> { new SignedInGamer(PlayerIndex.One, "Player One") });

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
        public string Gamertag { get; private set; }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex, string gamertag) : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Avatar = AvatarDescription.CreateRandom();
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public AvatarDescription Avatar { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers)
        {
        }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowPurchaseContent { get { return true; } }
    }

    public static class Guide
    {
        /// <summary>
        /// This starts true here, where XNA's defaults to false, so IsTrialMode reports trial until
        /// a caller turns it off.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: not reachable on this machine; the game stays in trial mode.");
        }
    }
}
