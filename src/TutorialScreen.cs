/*
 * Shows a tutorial as a translucent panel on the right of the screen that grows downward and then
 * types out one page of instructions at a time, with button icons over gaps in the text and a quit
 * hint at the bottom. Draw drives everything: after a short delay it grows the panel, and once the
 * panel is full RenderText advances the typed characters. When a page is fully typed,
 * SetOnTextFinish wakes that page's zombie and CheckNextTute watches for the action the page asks
 * for. A later frame then moves on, and on the last page a hero flip ends the tutorial.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Wimbledon;
using Microsoft.Xna.Framework.Storage;
namespace Invasion
{
    public class TutorialScreen : Layer
    {
        protected const string bottomQuitMessage = "Press Back to quit out of the tutorial";
        /// <summary>
        /// Resolved through game.GameScreen on every access, so it always refers to the game
        /// screen's current object layer.
        /// </summary>
        protected ObjectLayer objectLayer { get { return game.GameScreen.ObjectLayer; } }
        protected SceneManager sceneManager { get { return objectLayer.SceneManager; } }
        protected Tutorial tutorial;

        protected Tile buttonA;
        protected Tile buttonX;
        protected Tile buttonY;
        protected Tile buttonRightShoulder;
        /// <summary>
        /// The prefix of the current page typed so far, rebuilt every frame in RenderText.
        /// </summary>
        protected string workString;
        /// <summary>
        /// Tutorial pages in order; curBuffer indexes the one shown, only moves forward and never
        /// goes past the last page.
        /// </summary>
        protected List<string> textBuffer;
        /// <summary>
        /// Zombies found at construction in Characters order; pages 2 and 3 use the first two, so
        /// the stage needs at least two.
        /// </summary>
        protected List<Zombie> zombies;
        protected int curBuffer;
        /// <summary>
        /// Number of characters of the current page shown; DrawButtons compares it with per-page
        /// thresholds.
        /// </summary>
        protected int currentChar;
        protected Vector2 textPos;
        protected Vector2 rectPos;
        protected Rectangle drawRect;
        /// <summary>
        /// Current panel height, grown every frame from 1 up to rectHeightMax.
        /// </summary>
        protected float rectHeight;
        protected string nextStage;
        /// <summary>
        /// Serves two phases: first it accumulates the start delay in Draw, then, reset to zero,
        /// the fractional typing position in RenderText.
        /// </summary>
        protected float counter;
        /// <summary>
        /// Time spent on a fully typed page; page 1 advances once it passes 200.
        /// </summary>
        private float fillCounter;
        /// <summary>
        /// Set when the panel reaches full height; no text is typed before that.
        /// </summary>
        protected bool filledRect;
        protected bool initialized;
        /// <summary>
        /// Set by CheckNextTute once the page's goal is met and cleared when the page advances.
        /// </summary>
        protected bool nextTute;
        /// <summary>
        /// Set once SetOnTextFinish has run for the current page, so that page's zombie is woken
        /// only once.
        /// </summary>
        protected bool createdEvents;
        protected TileLayer buttonLayer;

        /// <summary>
        /// Height of the tallest page plus padding, which is the panel's final height.
        /// </summary>
        protected int rectHeightMax;
        protected Parasitus game;
        protected Vector2 bottomTextMetrics;
        public TutorialScreen(Parasitus game)
            : base(game.GameScreen.ObjectLayer.SceneManager, Vector3.Zero, null, 2147483627, "Tutorial")
        {
            this.game = game;
            counter = 0.0f;
            currentChar = 0;
            workString = "";
            rectHeight = 1;
            filledRect = false;
            this.postProcessable = false;

            initialized = false;
            nextTute = false;
            createdEvents = false;
            InitSprites();
            FillTextBuffer();
            // The quit hint is measured once at menu font scale so RenderText can centre it every
            // frame.
            bottomTextMetrics = GameFonts.MenuSpriteFont.MeasureString(bottomQuitMessage);
            bottomTextMetrics.X *= GameFonts.MenuFontScaleVec.X;
            bottomTextMetrics.Y *= GameFonts.MenuFontScaleVec.Y;
            zombies = new List<Zombie>();
            // Collected only once here, so zombies added to the layer later are not seen by the
            // tutorial.
            foreach(Character c in objectLayer.Characters)
            {
                if(c is Zombie)
                    zombies.Add(c as Zombie);
            }
        }
        public override void Dispose()
        {
            // The button layer was added to the scene manager in InitSprites, so it is removed
            // here together with this layer.
            sceneManager.RemoveAndDisposeLayer(buttonLayer);
            base.Dispose();
        }
        protected void InitSprites()
        {
            int w = (int)WimbledonSettings.Display.BackBufferDimensions.X;
            int h = (int)WimbledonSettings.Display.BackBufferDimensions.Y;
            // Flat camera centred on the back buffer, used by the button layer.
            camera = new Camera(new Vector3(w / 2, h / 2, 1f), new Vector3(w / 2, h / 2, 0f), w, h);
            camera.IsFlat = true;
            // Its depth value is one above this layer's.
            buttonLayer = new TileLayer(sceneManager, Vector3.Zero, camera, 2147483628, "ButtonLayer");
            buttonLayer.PostProcessable = false;
            buttonLayer.Deviation = new Vector2(8, 0f);

            // Face buttons scale with the menu font; the shoulder button uses 0.6 on widescreen
            // and 0.75 otherwise.
            Vector2 buttonScale = new Vector2(0.4f * GameFonts.MenuFontScale);
            Texture2D tex = sceneManager.Media.CreateTexture2DFromFile("buttons.png");
            buttonA = new Tile(buttonLayer, tex, new Rectangle(0, 128, 64, 64), Vector2.Zero, Vector3.Zero, buttonScale, Vector3.Zero, false, false);
            buttonRightShoulder = new Tile(buttonLayer, tex, new Rectangle(330, 96, 64, 32), Vector2.Zero, Vector3.Zero,
                new Vector2(WimbledonSettings.Display.WideScreen ? 0.6f : 0.75f), Vector3.Zero, false, false);
            buttonX = new Tile(buttonLayer, tex, new Rectangle(128, 128, 64, 64), Vector2.Zero, Vector3.Zero, buttonScale, Vector3.Zero, false, false);
            buttonY = new Tile(buttonLayer, tex, new Rectangle(192, 128, 64, 64), Vector2.Zero, Vector3.Zero, buttonScale, Vector3.Zero, false, false);
            buttonLayer.AddTile(buttonA);
            buttonLayer.AddTile(buttonRightShoulder);
            buttonLayer.AddTile(buttonX);
            buttonLayer.AddTile(buttonY);
            sceneManager.AddLayer(buttonLayer);
            // All icons start hidden, and DrawButtons reveals them page by page.
            DisableButtons();
        }
        protected void DisableButtons()
        {
            buttonA.Visible = false;
            buttonRightShoulder.Visible = false;
            buttonX.Visible = false;
            buttonY.Visible = false;
        }
        protected void FillTextBuffer()
        {
            textBuffer = new List<string>();
            // The runs of spaces in pages 0, 1, 3 and 4 are where DrawButtons places the button
            // icons.
            textBuffer.Add("Basic movements \nUse the analog stick \nto move.\n\nPress    to Attack.\n");
            textBuffer.Add("You can chain attacks\nwith    as you unlock\nnew moves.\n\nLook at available\nmoves in help to see\nthe available button\ncombinations.");
            textBuffer.Add("As you attack enemies\nyour green bar is\nfilled.\nWhen full you will \ncharge up to the next\nlevel.\n\nTaking damage will\nempty the bar.");
            textBuffer.Add("Press     to block.\nAs you take hits\nwhile blocking,\nYour blue bar fills\nup.\n\nOnce full your block\nwill break.");
            textBuffer.Add("Press   to jump.\nYou can slide down\nwalls by pressing in the\ndirection of the wall.\n\nPress jump to wall\njump up the wall.");
            rectHeightMax = 0;
            int rectWidthMax = 0;
            Vector2 pageMetrics = Vector2.Zero;
            // The panel is sized to the largest page, measured at menu font scale plus the UI safe
            // region, so it never resizes between pages.
            for (int i = 0; i < textBuffer.Count; i++)
            {
                pageMetrics = GameFonts.MenuSpriteFont.MeasureString(textBuffer[i]);
                pageMetrics.X *= GameFonts.MenuFontScaleVec.X;
                pageMetrics.Y *= GameFonts.MenuFontScaleVec.Y;
                int pageHeight = (int)pageMetrics.Y + HudScale.UISafeRegion.Y;
                int pageWidth = (int)pageMetrics.X + HudScale.UISafeRegion.X;
                if (rectHeightMax < pageHeight)
                    rectHeightMax = pageHeight;
                if (rectWidthMax < pageWidth)
                    rectWidthMax = pageWidth;
            }
            rectHeightMax += 10; //extra space in height;
            // Starts one pixel high, and DrawOverlay grows it.
            drawRect = new Rectangle(0, 0, rectWidthMax, 1);

            rectPos = Vector2.Zero;
            // Right-aligned with a 10 pixel margin. For example, a 1280 wide back buffer and a 400
            // wide page give X = 870, and the text starts at 880.
            rectPos.X = (WimbledonSettings.Display.BackBufferDimensions.X - rectWidthMax) - 10;
            rectPos.Y = 0;

            textPos = Vector2.Zero;
            textPos.X = rectPos.X + 10;
            // Text starts at the safe region's top, the same vertical base that DrawButtons adds
            // to its offsets.
            textPos.Y = HudScale.UISafeRegion.Y;
        }
        /// <summary>
        /// Runs once per page after its text is fully typed and wakes the zombie that page 2 or
        /// page 3 asks the player to fight; on other pages it only sets the flag.
        /// </summary>
        protected void SetOnTextFinish()
        {
            createdEvents = true;

            switch (curBuffer)
            {
                case 2:
                    zombies[0].SetActive();
                    break;
                case 3:
                    zombies[1].SetActive();
                    break;
            }
        }
        /// <summary>
        /// Hides every icon, then shows the icon for the current page once the word before its gap
        /// is typed. On page 0, a value above 53 means at least 54 characters, which ends exactly
        /// after "Press" on the fifth line. Offsets are scaled like the text and shifted by the
        /// safe region top. Page 2 has no icon.
        /// </summary>
        protected void DrawButtons()
        {
            DisableButtons();
            Vector2 buttonDist;
            switch (curBuffer)
            {
                case 0:
                    {
                        if (currentChar > 53)
                        {
                            buttonDist = new Vector2(96, 48);
                            buttonDist.X *= GameFonts.MenuFontScaleVec.X;
                            buttonDist.Y *= GameFonts.MenuFontScaleVec.Y;
                            buttonDist.Y += HudScale.UISafeRegion.Y;
                            buttonX.Visible = true;
                            buttonX.Pos = rectPos + buttonDist;
                        }
                        break;
                    }
                case 1:
                    {
                        if (currentChar > 26)
                        {
                            buttonDist = new Vector2(64, 8);
                            buttonDist.X *= GameFonts.MenuFontScaleVec.X;
                            buttonDist.Y *= GameFonts.MenuFontScaleVec.Y;
                            buttonDist.Y += HudScale.UISafeRegion.Y;
                            buttonY.Visible = true;
                            buttonY.Pos = rectPos + buttonDist;
                        }
                        break;
                    }
                case 3:
                    {
                        if (currentChar > 6)
                        {
                            buttonDist = new Vector2(90, -7);
                            buttonDist.X *= GameFonts.MenuFontScaleVec.X;
                            buttonDist.Y *= GameFonts.MenuFontScaleVec.Y;
                            buttonDist.Y += HudScale.UISafeRegion.Y;
                            buttonRightShoulder.Visible = true;
                            buttonRightShoulder.Pos = rectPos + buttonDist;
                        }
                        break;
                    }
                case 4:
                    {
                        if (currentChar > 6)
                        {
                            buttonDist = new Vector2(93, -8);
                            buttonDist.X *= GameFonts.MenuFontScaleVec.X;
                            buttonDist.Y *= GameFonts.MenuFontScaleVec.Y;
                            buttonDist.Y += HudScale.UISafeRegion.Y;
                            buttonA.Visible = true;
                            buttonA.Pos = rectPos + buttonDist;
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Marks the current page's goal as met and does nothing once nextTute is set; RenderText
        /// moves to the next page on a later frame.
        /// </summary>
        public void CheckNextTute()
        {
            if (nextTute)
                return;

            switch (curBuffer)
            {
                case 0:
                    {
                        foreach (Hero h in objectLayer.Heroes)
                        {
                            // Any attacking hero, or any hero that is a Trooper, completes page 0.
                            if (((BasicHero)h).IsAttacking || h is Trooper)
                            {
                                nextTute = true;
                                break;
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // Page 1 has no action to detect, so it advances once fillCounter passes
                        // 200 on the finished page.
                        if (fillCounter > 200)
                            nextTute = true;
                        break;
                    }
                case 2:
                    {
                        // Waits for the zombie that SetOnTextFinish woke for page 2.
                        if (zombies[0].IsDead)
                        {
                            nextTute = true;
                        }
                        break;
                    }
                case 3:
                    {
                        foreach (Hero h in objectLayer.Heroes)
                        {
                            // Blocking a hit or killing the second zombie completes page 3.
                            if (((BasicHero)h).Blocking.BlockCounter > 0f || zombies[1].IsDead)
                            {
                                nextTute = true;
                                break;
                            }
                        }
                        break;
                    }
                case 4:
                    {
                        foreach (Hero h in objectLayer.Heroes)
                        {
                            if (((BasicHero)h).IsFlipping)
                            {
                                nextTute = true;
                                // RenderText never advances past the last page, so a flip ends the
                                // tutorial directly here.
                                CloseTutorial();
                                break;
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        public void Reset()
        {

        }
        /// <summary>
        /// Turns tutorial mode off and switches the stage to the intro cutscene.
        /// </summary>
        public void CloseTutorial()
        {
            Parasitus.EnableTutorialMode = false;
            GameScreen.ChangeStage("CutsceneIntro");
        }
        /// <summary>
        /// Typing advances 0.8 characters per unit of the layer's TimeDelta; at a TimeDelta of 1
        /// per frame, a 60 character page takes 75 frames.
        /// </summary>
        private void RenderText()
        {
            if (!filledRect)
                return;

            counter += objectLayer.TimeDelta * 0.8f;
            currentChar = (int)counter;
            if (currentChar >= textBuffer[curBuffer].Length)
            {
                // Advancing needs both the goal met and the page's events created. Both are set
                // only in the else branch, so a page always stays fully shown for at least one
                // frame.
                if (curBuffer < textBuffer.Count - 1 && nextTute && createdEvents)
                {
                    ++curBuffer;
                    currentChar = 0;
                    counter = 0f;
                    fillCounter = 0f;
                    nextTute = false;
                    createdEvents = false;
                }
                else
                {
                    CheckNextTute();
                    if (!createdEvents)
                    {
                        SetOnTextFinish();
                    }
                    // Holds the page at full length while waiting, so counter stops growing.
                    currentChar = textBuffer[curBuffer].Length;
                    counter = currentChar;
                    fillCounter += timeDelta;
                }
            }
            workString = textBuffer[curBuffer].Substring(0, currentChar);
            Rectangle titleSafeArea = game.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 messagePos = Vector2.Zero;

            game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, workString, textPos, Color.White, 0, Vector2.Zero, GameFonts.MenuFontScale, SpriteEffects.None, 0.0f);
            // The quit hint is centred horizontally, 16 pixels above the bottom of the title safe
            // area.
            messagePos.X = titleSafeArea.Center.X - bottomTextMetrics.X * 0.5f;
            messagePos.Y = titleSafeArea.Bottom - 16 - bottomTextMetrics.Y;
            game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, bottomQuitMessage, messagePos, Color.White, 0f, Vector2.Zero, GameFonts.MenuFontScale, SpriteEffects.None, 0f);
            // Called after the text so the icons match this frame's character count.
            DrawButtons();
        }
        public override void Update()
        {
            base.Update();
        }
        /// <summary>
        /// Draws the label once per hero, with that hero's count 256 pixels to its right; counts
        /// needs an entry for every hero.
        /// </summary>
        protected void CharText(string text, float[] counts, Vector2 pos)
        {
            for (int i = 0; i < game.GameScreen.ObjectLayer.Heroes.Count; i++)
            {
                pos.X += i * 384;
                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, text, pos, Color.White);
                Vector2 countPos = pos;
                countPos.X += 256;

                game.SpriteBatch.DrawString(GameFonts.MenuSpriteFont, " x " + ((int)counts[i]), countPos, Color.White);
            }
        }
        protected void DrawOverlay()
        {
            if(!filledRect)
            {
                // Grows 4 units per TimeDelta unit; at a TimeDelta of 1 per frame, a 300 pixel
                // panel fills in 75 frames.
                rectHeight += objectLayer.TimeDelta * 4.0f;
                if (rectHeight > rectHeightMax)
                {
                    rectHeight = rectHeightMax;
                    filledRect = true;
                }

                drawRect.Height = (int)rectHeight;
            }
            // drawRect is the source rectangle of the white texture, so its size sets the panel's
            // size, and the colour makes it translucent black.
            game.SpriteBatch.Draw(MediaManager.WhiteTexture, rectPos, drawRect, new Color(0, 0, 0, 160), 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }
        public override void Draw()
        {
            // Nothing is drawn until counter passes 160; it is then reset so typing starts from
            // zero.
            if (!initialized)
            {
                this.counter += timeDelta;
                if (counter > 160f)
                {
                    counter = 0;
                    initialized = true;
                }
                else
                    return;
            }
            game.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // The panel is drawn first so the text appears on top of it.
            DrawOverlay();
            RenderText();
            game.SpriteBatch.End();
        }
    }
}
