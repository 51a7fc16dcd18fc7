using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// A list of entries moved through with the screen controls (Up/Down, Confirm, Cancel). A
    /// chosen entry sends its response id to OnSelectEntry; a menu opened from it becomes its
    /// overlay and takes the input until it is closed.
    /// </summary>
    public class MenuScreen : Screen
    {
        #region Fields

        protected List<MenuEntry> _menuEntries;
        protected SpriteFont _menuSpriteFont;

        /// <summary>
        /// Where the first entry is drawn, before LeftBorder is added.
        /// </summary>
        protected Vector2 _position;
        protected int _selectedEntry;

        /// <summary>
        /// Whether Cancel may close a menu that has no parent (the pause menu over a running game).
        /// A child menu always goes back to its parent on Cancel.
        /// </summary>
        protected bool canCloseMenu;

        /// <summary>
        /// Whether DrawDarkOverlay darkens the screen; set by the menus that open over the game.
        /// </summary>
        protected bool drawOverlay;
        protected MenuScreen parent;

        /// <summary>
        /// Seconds since the menu opened; drives the pulse of the selected entry.
        /// </summary>
        protected float time;

        #endregion

        #region Properties

        public float LeftBorder { get; set; }

        public List<MenuEntry> MenuEntries
        {
            get { return _menuEntries; }
        }

        #endregion

        #region Initialization

        public MenuScreen(Parasitus game)
            : this(game, null)
        {
        }

        public MenuScreen(Parasitus game, MenuScreen parent)
            : base(game)
        {
            this.parent = parent;
            _menuEntries = new List<MenuEntry>();
            _menuSpriteFont = GameFonts.MenuSpriteFont;
            _selectedEntry = 0;
            time = 0;

            Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;
            _position = new Vector2(titleSafeArea.X, titleSafeArea.Y + titleSafeArea.Height * 0.45f);
        }

        #endregion

        #region Input

        /// <summary>
        /// Reads the screen controls: Up and Down wrap around the entries, Confirm selects,
        /// Cancel closes. Nothing is read while InputHelper.InputTime is still counting down.
        /// </summary>
        protected virtual void CheckInput()
        {
            if (InputHelper.InputTime > 0)
                return;

            GameControls controls = game.GameScreen.ScreenControls;
            int count = _menuEntries.Count;

            if (count > 0 && controls["Up", false])
            {
                _selectedEntry = (_selectedEntry + count - 1) % count;
                SoundEngine.PlaySound("scrollmenu");
            }
            if (count > 0 && controls["Down", false])
            {
                _selectedEntry = (_selectedEntry + 1) % count;
                SoundEngine.PlaySound("scrollmenu");
            }

            if (count > 0 && controls["Confirm", false])
            {
                // Entries may have been removed since the cursor was last moved.
                _selectedEntry = Math.Min(_selectedEntry, count - 1);
                SoundEngine.PlaySound("acceptmenu");
                OnSelectEntry(_menuEntries[_selectedEntry].Index);
            }
            else if (controls["Cancel", false] && (canCloseMenu || parent != null))
            {
                SoundEngine.PlaySound("backmenu");
                ExitMenu();
            }
        }

        protected virtual void OnSelectEntry(int entryIndex)
        {
        }

        #endregion

        #region Menu stack

        /// <summary>
        /// Closes this menu: a child menu goes back to its parent, the top menu finishes so its
        /// owner takes it away.
        /// </summary>
        public virtual void ExitMenu()
        {
            if (parent != null)
            {
                parent.KillChildMenu();
            }
            else
            {
                Shutdown();
                isReady = true;
            }
        }

        /// <summary>
        /// Shuts down and removes the menu open on top of this one.
        /// </summary>
        public virtual void KillChildMenu()
        {
            if (overlay != null)
            {
                overlay.Shutdown();
                overlay = null;
            }
        }

        /// <summary>
        /// Called when the menu closes; shuts down any menu still open on top of it.
        /// </summary>
        public virtual void Shutdown()
        {
            if (overlay != null)
            {
                overlay.Shutdown();
                overlay = null;
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Input goes to the topmost menu only. A menu opened during this update gets its first
        /// update next frame, so the press that opened it is not read again.
        /// </summary>
        public override GameState Update(GameTime gameTime)
        {
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (overlay != null)
            {
                return base.Update(gameTime);
            }

            CheckInput();
            return isReady ? GameState.MainGame : GameState.Started;
        }

        /// <summary>
        /// Darkens the whole screen behind the menu when drawOverlay is set.
        /// </summary>
        public virtual void DrawDarkOverlay()
        {
            if (drawOverlay)
            {
                game.SpriteBatch.Draw(MediaManager.WhiteTexture, game.GraphicsDevice.Viewport.Bounds,
                    new Color(0, 0, 0, 160));
            }
        }

        /// <summary>
        /// Draws the entries one line apart from _position + LeftBorder; the selected one pulses.
        /// </summary>
        public virtual void RenderMenuItems(GameTime gameTime)
        {
            Vector2 position = _position;
            position.X += LeftBorder;
            Vector2 origin = new Vector2(0, _menuSpriteFont.LineSpacing / 2f);

            for (int i = 0; i < _menuEntries.Count; i++)
            {
                Color color = UIDefines.MenuItemColor;
                float scale = GameFonts.MenuFontScale;
                if (i == _selectedEntry)
                {
                    float heartbeat = (float)Math.Sin(time * 3.0) + 1;
                    scale += heartbeat * 0.05f;
                    color = UIDefines.MenuItemSelectedColor;
                }

                game.SpriteBatch.DrawString(_menuSpriteFont, _menuEntries[i].Text, position, color, 0.0f,
                    origin, scale, SpriteEffects.None, 0.0f);
                position.Y += _menuSpriteFont.LineSpacing * GameFonts.MenuFontScale;
            }
        }

        /// <summary>
        /// Draws the menu on top, inside the caller's SpriteBatch.Begin/End: the open child menu
        /// if there is one, otherwise this menu's entries.
        /// </summary>
        public override void Render(GameTime gameTime)
        {
            if (overlay != null)
            {
                base.Render(gameTime);
            }
            else
            {
                RenderMenuItems(gameTime);
            }
        }

        #endregion
    }
}
