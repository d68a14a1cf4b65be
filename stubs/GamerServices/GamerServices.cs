// Stands in for Microsoft.Xna.Framework.GamerServices of XNA 4.0, which MonoGame lacks.
// The store answers "trial" (unpaid): Guide.IsTrialMode is true and only a test may change it.
// Sign-in and marketplace calls do nothing, nobody is signed in, and a message box completes
// at once, answering its focused button.
#region Using Statements
using System;
using System.Collections.Generic;
using System.Threading;
#endregion

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The icon of a message box.
    /// </summary>
    public enum MessageBoxIcon
    {
        Alert
    }

    /// <summary>
    /// The system guide: store, sign-in and message boxes.
    /// </summary>
    public static class Guide
    {
        #region Properties
        /// <summary>
        /// Whether the game runs as a trial. The game is unpaid, so this is true; the game's
        /// code cannot set it, only the tests can.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;
        #endregion

        #region Store and Sign-In
        /// <summary>
        /// Would show the sign-in panes. Does nothing.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// Would show the game's store page. Does nothing.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
        #endregion

        #region Message Boxes
        /// <summary>
        /// Shows a message box. It completes at once, answering the focused button, and the
        /// callback is called before this returns.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            MessageBoxResult result = new MessageBoxResult(focusButton, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// Gets the index of the button that closed the message box.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        /// <summary>
        /// A message box that was answered at once.
        /// </summary>
        private sealed class MessageBoxResult : IAsyncResult
        {
            public MessageBoxResult(int button, object state)
            {
                Button = button;
                AsyncState = state;
            }

            public int? Button { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
        #endregion
    }

    /// <summary>
    /// A player profile.
    /// </summary>
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers_ = new SignedInGamerCollection();

        /// <summary>
        /// The signed-in profiles by player. Nobody is signed in.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers_; }
        }
    }

    /// <summary>
    /// A profile signed in on this machine.
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        private SignedInGamer()
        {
        }

        public bool IsGuest { get; private set; }
        public bool IsSignedInToLive { get; private set; }
    }

    /// <summary>
    /// The signed-in profiles, by player.
    /// </summary>
    public sealed class SignedInGamerCollection
    {
        /// <summary>
        /// Gets the profile of the player, or null when nobody is signed in there (always).
        /// </summary>
        public SignedInGamer this[PlayerIndex player]
        {
            get { return null; }
        }
    }
}
