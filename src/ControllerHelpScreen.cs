/*
 * Shows a menu for picking one of two controller help images, then draws the chosen image scaled
 * and centred on the viewport. The constructor loads both textures and works out one scale factor
 * and one top-left position from the Ninja texture and HudScale.ConvertScreenDimensions. When an
 * entry is selected, OnSelectEntry passes it to UpdateChooseCharacterMenu, which records the
 * character, moves the screen to DisplayHelp and empties the menu. From then on Render draws the
 * matching texture, tinted with the menu title colour, before the base menu rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class ControllerHelpScreen : MenuScreen
    {
        /// <summary>
        /// Selects which of the two loaded textures Render draws; the first two menu entries set
        /// it.
        /// </summary>
        enum HelpCharacter
        {
            Trooper,
            Ninja
        }

        enum HelpScreenState
        {
            ChooseCharacter,
            DisplayHelp
        }

        private Texture2D helpTex_Ninja;
        private Texture2D helpTex_Trooper;

        private Vector2 centreRect; //Centre of Screen
        private Vector2 scale;

        /// <summary>
        /// Not set in the constructor, so it starts at ChooseCharacter, the enum's zero value; the
        /// only value this class ever assigns to it is DisplayHelp.
        /// </summary>
        private HelpScreenState eHelpState;

        private HelpCharacter eCharacter = HelpCharacter.Trooper;

        public ControllerHelpScreen(Parasitus game, bool CanCloseMenu, MenuScreen myParent): base(game, myParent)
        {
            canCloseMenu = CanCloseMenu;
            centreRect = Vector2.Zero;
            helpTex_Ninja = game.Content.Load<Texture2D>("Bitmaps\\HelpScreen360_Ninja");
            helpTex_Trooper = game.Content.Load<Texture2D>("Bitmaps\\HelpScreen360_Trooper");

            // Only the Ninja texture's size feeds the scale and position, and both textures are
            // then drawn with them.
            Vector2 vTextureSize = new Vector2(helpTex_Ninja.Width, helpTex_Ninja.Height);

            // Adjust for safe area
            Vector2 vScreen = Vector2.Zero;
            HudScale.ConvertScreenDimensions(vTextureSize, ref vScreen);

            // Apply Scale and Center
            scale = Vector2.Zero;
            // Each axis is scaled on its own, so the aspect ratio can change; for example, a
            // 1280-wide texture converted to 1152 gives scale.X = 0.9.
            scale.X = vScreen.X / vTextureSize.X;
            scale.Y = vScreen.Y / vTextureSize.Y;

            centreRect = new Vector2();
            // The viewport half-size uses integer division before subtracting half the scaled
            // size; for example, a 1280 viewport and a 1152 scaled width give 640 - 576 = 64.
            centreRect.X = game.GraphicsDevice.Viewport.Width / 2 - vScreen.X  / 2;
            centreRect.Y = game.GraphicsDevice.Viewport.Height / 2 - vScreen.Y / 2;
            

            InitChooseCharacterMenu();
        }

        private void InitChooseCharacterMenu()
        {
            MenuEntries.Add(
                new MenuEntry("Trooper Controls", 0));
            MenuEntries.Add(
                new MenuEntry("Ninja Controls", 1));
            MenuEntries.Add(
                new MenuEntry("Back", 2));
        }

        private void UpdateChooseCharacterMenu(int entryIndex)
        {
            // Entry indices match the ids given in InitChooseCharacterMenu: 0 is Trooper, 1 is
            // Ninja and 2 is Back.
            switch (entryIndex)
            {
                case 0 :
                    eCharacter = HelpCharacter.Trooper;
                    eHelpState = HelpScreenState.DisplayHelp;
                    break;
                case 1 :
                    eCharacter = HelpCharacter.Ninja;
                    eHelpState = HelpScreenState.DisplayHelp;
                    break;

                case 2 :
                    ExitMenu();
                    break;
            }

            // Back leaves the state at ChooseCharacter, so its entries stay while ExitMenu runs;
            // picking a character clears every entry, leaving nothing to select.
            if (eHelpState != HelpScreenState.ChooseCharacter)
            {
                MenuEntries.Clear();
            }
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // Once the help image is showing, any further selection is ignored.
            if(eHelpState == HelpScreenState.ChooseCharacter) 
                UpdateChooseCharacterMenu(entryIndex);
        }
                

        public override GameState Update(GameTime gameTime)
        {
            return base.Update(gameTime);
        }


        public override void Render(GameTime gameTime)
        {
            // The help texture is drawn before base.Render, so base menu drawing is issued after
            // it in the same SpriteBatch.
            if (eHelpState == HelpScreenState.DisplayHelp)
            {
                // Draw the Help Texture 
                if (eCharacter == HelpCharacter.Trooper)
                    game.SpriteBatch.Draw(helpTex_Trooper, centreRect, null, UIDefines.MenuTitleColor, 0f, Vector2.Zero,
                                         scale, SpriteEffects.None, 0f);
                else
                    game.SpriteBatch.Draw(helpTex_Ninja, centreRect, null, UIDefines.MenuTitleColor, 0f, Vector2.Zero,
                                          scale, SpriteEffects.None, 0f);
            }

            base.Render(gameTime);
        }
    }
}
