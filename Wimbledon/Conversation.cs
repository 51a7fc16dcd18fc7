using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    /// <summary>
    /// The numbered conversations of Content/Conversations.xml
    /// (&lt;Conversations&gt;&lt;Conversation Id="n"&gt;&lt;Line&gt;text&lt;/Line&gt;...), shown one line at a
    /// time. A line stays for LineTime milliseconds or until Enter or a pad's A is pressed; after
    /// the last line the conversation has expired. The host calls Update every frame, draws the
    /// line with Draw, and holds the game still while PausesGame is true.
    /// </summary>
    public static class Conversation
    {
        #region Fields

        /// <summary>
        /// How long a line shows when no key moves it on, in milliseconds.
        /// </summary>
        public const float LineTime = 4000f;

        static Dictionary<int, List<string>> conversations;
        static List<string> lines = new List<string>();
        static int lineIndex;
        static float lineTimer;
        static bool pauseGame;

        #endregion

        #region Properties

        /// <summary>
        /// The last conversation started has shown all its lines.
        /// </summary>
        public static bool Expired { get; private set; }

        /// <summary>
        /// The line showing now, or null when no conversation is showing.
        /// </summary>
        public static string Message { get; private set; }

        /// <summary>
        /// A conversation is showing.
        /// </summary>
        public static bool MessageShown
        {
            get { return Message != null; }
        }

        /// <summary>
        /// A conversation started with pauseGame is showing: the game waits for it.
        /// </summary>
        public static bool PausesGame
        {
            get { return pauseGame && MessageShown; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the conversation's first line. An id with no conversation expires at once.
        /// </summary>
        public static void StartConversation(int conversation, bool pauseGame)
        {
            if (conversations == null)
            {
                conversations = WimbledonGlobal.GetRootNode(StringHelper.Home + "Conversations.xml")
                    .Elements("Conversation")
                    .ToDictionary(c => (int)c.Attribute("Id"), c => c.Elements("Line").Select(l => l.Value).ToList());
            }
            if (!conversations.TryGetValue(conversation, out lines))
            {
                lines = new List<string>();
            }
            Conversation.pauseGame = pauseGame;
            Expired = false;
            lineIndex = -1;
            NextLine();
        }

        /// <summary>
        /// Moves to the next line once the line's time is up or on a press of Enter or A.
        /// </summary>
        public static void Update(float timeDelta)
        {
            if (!MessageShown)
            {
                return;
            }
            lineTimer += timeDelta;
            bool pressed = (InputHelper.IsKeyDown(Keys.Enter, false) && !InputHelper.IsKeyDown(Keys.Enter, true)) ||
                (InputHelper.IsButtonDown(Buttons.A, null, false) && !InputHelper.IsButtonDown(Buttons.A, null, true));
            if (lineTimer >= LineTime || pressed)
            {
                NextLine();
            }
        }

        /// <summary>
        /// Draws the line in a dark box along the bottom of the safe region, with the caller's
        /// begun SpriteBatch.
        /// </summary>
        public static void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            if (!MessageShown)
            {
                return;
            }
            Rectangle safe = HudScale.UISafeRegion;
            Rectangle box = new Rectangle(safe.X, safe.Bottom - safe.Height / 5, safe.Width, safe.Height / 5);
            spriteBatch.Draw(MediaManager.WhiteTexture, box, new Color(0, 0, 0, 180));
            spriteBatch.DrawString(font, Message, new Vector2(box.X + 16, box.Y + 16), Color.White);
        }

        static void NextLine()
        {
            lineIndex++;
            lineTimer = 0;
            Message = lineIndex < lines.Count ? lines[lineIndex] : null;
            Expired = Message == null;
        }

        #endregion
    }
}
