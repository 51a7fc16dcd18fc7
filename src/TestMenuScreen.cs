/*
 * Walks the stage chain from the new-game stage and adds a menu entry for each stage that can be
 * unlocked and that the save data has unlocked; choosing an entry starts its stage through the
 * game screen. Every stage in the chain goes into stages, locked or not, and Back carries -1,
 * which closes the menu instead.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Stage select: one entry per stage of the play order (from GameConfig.sNewGameStage along
    /// NextStage) that the save data has unlocked, then Back.
    /// </summary>
    public class TestMenuScreen : MenuScreen
    {
        private List<GameStage> stages;

        public TestMenuScreen(Parasitus game, bool CanCloseMenu, MenuScreen parent)
            : base(game, parent)
        {
            stages = new List<GameStage>();
            SaveGameSystem saveGameSystem = game.GameScreen.SaveGameSystem;

            GameStage stage = GameConfig.GetStageByName(GameConfig.sNewGameStage);
            while (stage != null)
            {
                if (stage.CanUnlock && saveGameSystem.IsStageUnlocked(stage.Name))
                {
                    // The id is stages.Count before this stage is added, so it stays the stage's
                    // index even after locked stages that got no entry: if the first stage is
                    // locked and the second unlocked, the second's entry has id 1.
                    MenuEntries.Add(new MenuEntry(stage.Name, stages.Count));
                }
                stages.Add(stage);
                stage = GameConfig.GetStageByName(stage.NextStage);
            }
            MenuEntries.Add(new MenuEntry("Back", -1));

            LeftBorder = 100;
            canCloseMenu = CanCloseMenu;
            InputHelper.InputTime = 30;
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex < 0)
            {
                ExitMenu();
                return;
            }

            SoundEngine.PlaySound("startgame");
            game.GameScreen.StartStage(stages[entryIndex]);
        }

        public override void Render(GameTime gameTime)
        {
            DrawDarkOverlay();
            base.Render(gameTime);
        }
    }
}
