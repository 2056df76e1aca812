// Stand-in for Xbox LIVE sign-in, the marketplace and the Guide (XNA's GamerServices), which
// no registry serves. The game is in trial mode (unpaid) and only a test's own call sets
// IsTrialMode; the marketplace buys nothing. One local profile, named after the OS user, is
// signed in on PlayerIndex.One: not on LIVE and with no right to purchase. A message box
// answers at once with its focus button, so the Guide is never visible.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public abstract class Gamer
    {
        public static readonly List<SignedInGamer> SignedInGamers = new List<SignedInGamer> { SignedInGamer.LocalProfile() };

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        private readonly GamerPrivileges privileges = new GamerPrivileges();

        internal static SignedInGamer LocalProfile()
        {
            return new SignedInGamer { Gamertag = Environment.UserName, PlayerIndex = PlayerIndex.One };
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        internal static void SignInLocalProfile()
        {
            SignedInGamer gamer = LocalProfile();
            SignedInGamers.Add(gamer);
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }
    }

    public static class Guide
    {
        private sealed class MessageBoxResult : IAsyncResult
        {
            public int? Choice;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return null; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        static Guide()
        {
            IsTrialMode = true;
        }

        public static bool IsTrialMode { get; set; }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers.Count == 0)
                SignedInGamer.SignInLocalProfile();
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            MessageBoxResult result = new MessageBoxResult { Choice = focusButton, AsyncState = state };
            if (callback != null)
                callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Choice;
        }
    }
}
