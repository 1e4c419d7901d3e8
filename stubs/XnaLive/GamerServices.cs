// Plain stand-in for Xbox LIVE (XNA 3.1's Microsoft.Xna.Framework.GamerServices and .Net), a
// sign-in and billing service that does not exist on this platform. Nobody is signed in, no guide
// is ever shown, and the game is not paid for: Guide.IsTrialMode answers true.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool _isTrialMode = true;

        /// <summary>
        /// True: the game is not bought. Only a test's own call sets it otherwise.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return _isTrialMode; }
            internal set { _isTrialMode = value; }
        }

        /// <summary>No guide overlay exists here.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>There is no marketplace: shows nothing and unlocks nothing.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>There is no sign-in service: shows nothing.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>There is no messaging service: sends nothing.</summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }
    }

    public enum GamerPrivilegeSetting
    {
        Blocked
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return false; }
        }

        public GamerPrivilegeSetting AllowCommunication
        {
            get { return GamerPrivilegeSetting.Blocked; }
        }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection();

        /// <summary>Always empty: nobody signs in here.</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public bool IsSignedInToLive { get; private set; }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection
    {
        readonly List<SignedInGamer> _gamers = new List<SignedInGamer>();

        public int Count
        {
            get { return _gamers.Count; }
        }

        public SignedInGamer this[int index]
        {
            get { return _gamers[index]; }
        }

        /// <summary>The gamer signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get { return _gamers.Find(g => g.PlayerIndex == playerIndex); }
        }
    }

    /// <summary>The component that pumped LIVE's services; there are none to pump.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Net
{
    using Microsoft.Xna.Framework.GamerServices;

    /// <summary>System-link and LIVE sessions; the game never creates one.</summary>
    public class NetworkSession
    {
        public IList<LocalNetworkGamer> LocalGamers { get; } = new List<LocalNetworkGamer>();
    }

    public class LocalNetworkGamer : Gamer
    {
    }
}
