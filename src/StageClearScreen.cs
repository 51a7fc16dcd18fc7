/*
 * Shows the stage clear overlay: a centred title and, for each hero, four lines of results whose
 * numbers count up from zero to the hero's totals. Building the screen stops pad vibration, pauses
 * the music, plays the stage clear sound and disables every hero's controls. Counting happens in
 * the draw path, so the numbers rise once per Render call by the layer's TimeDelta. Update
 * measures time in milliseconds, and after 5 seconds it asks the game screen to check scores.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;

namespace Invasion
{
    public class StageClearScreen : MenuScreen
    {
        #region Properties

        protected const string stageClearText = "Stage Clear";
        protected const string livesRemaining = "Lives Remaining";
        protected const string healthRemaining = "Health Remaining";
        protected const string fullCharges = "Full Charges";
        protected const string enemiesKilled = "Enemies Killed";
        protected float[] livesCount;
        protected float[] healthCount;
        protected float[] chargesCount;
        protected float[] enemCount;

        protected bool[] scoreChecked;

        protected string nextStage;

        protected float counter;

        protected Vector2 titlePosition;

        #endregion

        /// <summary>
        /// The menu has no entries and canCloseMenu is false, so this screen cannot be dismissed by
        /// input.
        /// </summary>
        public StageClearScreen(Parasitus game, string nextStageName)
            : base(game, null)
        {
            for (int i = 0; i < 4; i++)
                GamePad.SetVibration((PlayerIndex)i, 0, 0);

            nextStage = nextStageName;

            // Each results array holds two slots, one per hero, indexed the same as
            // ObjectLayer.Heroes.
            livesCount = new float[2];
            healthCount = new float[2];
            chargesCount = new float[2];
            enemCount = new float[2];

            scoreChecked = new bool[2];

            scoreChecked[0] = false;
            scoreChecked[1] = false;

            counter = 0;

            canCloseMenu = false;

            
            Vector2 size = GameFonts.TitleSpriteFont.MeasureString(stageClearText);
            size.X = size.X * GameFonts.TitleFontScaleVec.X;
            size.Y = size.Y * GameFonts.TitleFontScaleVec.Y;
            titlePosition = Vector2.Zero;
            // Centres the scaled title horizontally and places its middle at 40% of the viewport
            // height.
            titlePosition.X = HudScale.ViewportWidth * 0.5f - size.X * 0.5f;
            titlePosition.Y = HudScale.ViewportHeight * 0.4f - size.Y * 0.5f;

            drawOverlay = true;
            SoundEngine.PauseBGM();
            SoundEngine.PlaySound("stageclear");
            for(int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; i++)
            {
                game.GameScreen.ObjectLayer.Heroes[i].Controls.Enable = false;
            }
        }

        private void RenderText(GameTime gameTime)
        {
            DrawStageResults();
            game.SpriteBatch.DrawString(GameFonts.TitleSpriteFont, stageClearText,
                titlePosition, Color.White, 0, Vector2.Zero,
                GameFonts.TitleFontScale, SpriteEffects.None, 0);
        }

        protected void DrawStageResults()
        {
            //initialise varibles
            bool multiplayer = game.GameScreen.ObjectLayer.Heroes.Count > 1;
            // The results block starts 128 UI units left of centre, and a further 160 left with
            // two heroes so both columns fit.
            float posX = (HudScale.UIBaseScaleWidth * 0.5f) - 128;
            if (multiplayer)posX -= 160;
            float dt = game.GameScreen.ObjectLayer.TimeDelta;
            float posY = HudScale.UIBaseScaleHeight * 0.5f;

            //increment values
            for(int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; i++)
            {
                Hero hero = game.GameScreen.ObjectLayer.Heroes[i];
                // Each displayed count rises by dt until it reaches the hero's value, so it can
                // end slightly above it. With dt 0.7 and 3 lives it goes 0, 0.7, 1.4, 2.1, 2.8,
                // 3.5, shown as 3 after truncation.
                if(livesCount[i] < hero.Lives)
                    livesCount[i] += dt;
                if(enemCount[i] < hero.EnemiesKilled)
                    enemCount[i] += dt;
                if(healthCount[i] < hero.Health)
                    healthCount[i] += dt;
                if(chargesCount[i] < hero.FullCharges)
                    chargesCount[i] += dt;
            }

            

            //draw strings
            Vector2 pos = Vector2.Zero;
            pos.X = posX;
            pos.Y = posY;
            // Row positions are kept in UI base units and scaled to the screen only at the moment
            // each row is drawn.
            pos.X = pos.X * HudScale.AspectScale().X;
            pos.Y = pos.Y * HudScale.AspectScale().Y;

            CharText(livesRemaining, livesCount, pos);
            posY += GameFonts.MenuSpriteFont.LineSpacing;
            pos.X = posX;
            pos.Y = posY;
            pos.X = pos.X * HudScale.AspectScale().X;
            pos.Y = pos.Y * HudScale.AspectScale().Y;
            CharText(healthRemaining, healthCount, pos);
            posY += GameFonts.MenuSpriteFont.LineSpacing;
            pos.X = posX;
            pos.Y = posY;
            pos.X = pos.X * HudScale.AspectScale().X;
            pos.Y = pos.Y * HudScale.AspectScale().Y;
            CharText(enemiesKilled, enemCount, pos);
            posY += GameFonts.MenuSpriteFont.LineSpacing;
            pos.X = posX;
            pos.Y = posY;
            pos.X = pos.X * HudScale.AspectScale().X;
            pos.Y = pos.Y * HudScale.AspectScale().Y;
            CharText(fullCharges, chargesCount, pos);

        }

        public override GameState Update(GameTime gameTime)
        {
            // One tick is 100 nanoseconds, so multiplying by 0.0001 turns counter into
            // milliseconds; 5000 is five seconds.
            counter += gameTime.ElapsedGameTime.Ticks * 0.0001f;

            if(counter > 5000)
            {
                // Once the limit has passed this call repeats on every update, because counter is
                // never reset.
                game.GameScreen.StageOverCheckScores();
            }


            return base.Update(gameTime);
        }

        protected void CharText(string text, float[] counts, Vector2 pos)
        {
            for(int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; i++)
            {
                // pos is changed inside the loop, so each hero's column is a further 384 scaled
                // units to the right of the previous one.
                pos.X = pos.X + ( i * 384 * GameFonts.MenuFontScale);
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, text,
                    pos, Color.White, 0, Vector2.Zero,
                    GameFonts.MenuFontScale, SpriteEffects.None, 0);
                Vector2 newpos = pos;
                newpos.X = newpos.X + (256 * GameFonts.MenuFontScale);
                // The value sits 256 scaled units right of its label and is truncated to a whole
                // number.
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, " x " + (int)counts[i],
                    newpos, Color.White, 0, Vector2.Zero,
                    GameFonts.MenuFontScale, SpriteEffects.None, 0);
            }
        }

        protected override void OnSelectEntry(int entryIndex)
        { 
        }


        public override void Render(GameTime gameTime)
        {
            // Everything, including the base menu rendering, is drawn in one immediate-mode batch,
            // with the overlay first so the text appears on top.
            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            DrawDarkOverlay();
            base.Render(gameTime);

            RenderText(gameTime);
            game.SpriteBatch.End();
        }
    }
}
