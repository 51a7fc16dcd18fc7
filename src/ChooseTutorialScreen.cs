using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Asked before a new game: play the tutorial level first, or go straight to the first stage.
    /// The tutorial is offered to one player only, since its pages follow the first hero.
    /// </summary>
    public class ChooseTutorialScreen : MenuScreen
    {
        public ChooseTutorialScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent, bool is2PlayerGame)
            : base(game, parent)
        {
            if (!is2PlayerGame)
            {
                MenuEntries.Add(new MenuEntry("Play Tutorial", 0));
            }
            MenuEntries.Add(new MenuEntry(is2PlayerGame ? "Start Game" : "Skip Tutorial", 1));
            MenuEntries.Add(new MenuEntry("Back", 2));

            LeftBorder = 100;
            canCloseMenu = CanCloseMenu;
            InputHelper.InputTime = 30;
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex == 2)
            {
                ExitMenu();
                return;
            }

            SoundEngine.PlaySound("startgame");
            Parasitus.EnableTutorialMode = entryIndex == 0;
            game.GameScreen.StartNewGame();
        }

        public override void Render(GameTime gameTime)
        {
            DrawDarkOverlay();
            base.Render(gameTime);
        }
    }
}
