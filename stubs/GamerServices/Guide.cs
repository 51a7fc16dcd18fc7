// Stand-in for XNA 4's Microsoft.Xna.Framework.GamerServices.Guide (Xbox Live), which MonoGame
// lacks. The game always runs as the unpaid trial: IsTrialMode answers true, the marketplace
// never completes a purchase, and only a test's own call (SetTrialModeForTest) may change it.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Xna.Framework;

[assembly: InternalsVisibleTo("Invasion.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool isTrialMode = true;

        /// <summary>
        /// True: this build has not been bought.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        /// <summary>
        /// For tests only: switches trial mode.
        /// </summary>
        internal static void SetTrialModeForTest(bool trial)
        {
            isTrialMode = trial;
        }

        /// <summary>
        /// There is no marketplace here: it opens, nothing is bought, and trial mode stays on.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Shows the message and closes it at once with the focused button; the callback runs
        /// with the completed result.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            MessageBoxResult result = new MessageBoxResult(focusButton, state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        /// <summary>
        /// A message box that has already been closed.
        /// </summary>
        class MessageBoxResult : IAsyncResult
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
    }
}
