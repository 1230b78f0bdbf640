// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, offline: nobody signed in, no Guide, trial licence.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public string Gamertag { get; }
    }

    public sealed class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    public sealed class SignedInGamer : Gamer
    {
        SignedInGamer()
        {
        }

        // Always empty: nobody is signed in.
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public PlayerIndex PlayerIndex { get; }
        public bool IsSignedInToLive { get; }
        public GamerPrivileges Privileges { get; }

        // Nobody signs in or out, so these are never raised.
        public static event EventHandler<SignedInEventArgs> SignedIn
        {
            add { }
            remove { }
        }

        public static event EventHandler<SignedOutEventArgs> SignedOut
        {
            add { }
            remove { }
        }
    }

    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() : base(new List<SignedInGamer>())
        {
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
    }

    public static class Guide
    {
        // The licence check: trial (unpaid) unless a test sets SimulateTrialMode = false.
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        // The Guide is never shown.
        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowFriends(PlayerIndex player)
        {
        }
    }
}
