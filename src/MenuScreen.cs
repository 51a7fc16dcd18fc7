using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class MenuScreen : Screen
    {
        protected MenuScreen()
        {
        }
        public MenuScreen(Parasitus game)
        {
        }
        public MenuScreen(Parasitus game, MenuScreen parent)
        {
        }
        protected List<MenuEntry> _menuEntries;
        protected SpriteFont _menuSpriteFont;
        protected Vector2 _position;
        protected int _selectedEntry;
        protected bool canCloseMenu;
        protected bool drawOverlay;
        protected MenuScreen parent;
        protected float time;
        public float LeftBorder { get; set; }
        public List<MenuEntry> MenuEntries { get; set; }
        protected virtual void CheckInput()
        {
        }
        public virtual void DrawDarkOverlay()
        {
        }
        public virtual void ExitMenu()
        {
        }
        public virtual void KillChildMenu()
        {
        }
        protected virtual void OnSelectEntry(int entryIndex)
        {
        }
        public virtual void RenderMenuItems(GameTime gameTime)
        {
        }
        public virtual void Shutdown()
        {
        }
    }
}
