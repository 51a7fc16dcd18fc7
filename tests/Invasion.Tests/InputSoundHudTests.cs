/*
 * Drives the static input, sound, conversation and HUD helpers directly, one simulated frame at a
 * time. Frame feeds InputHelper a keyboard state. Controls clears the input delay and the previous
 * key state before building a GameControls with Jump and Left bindings, so each input test starts
 * with nothing held. Sound tests use cue names from the shipped banks, and conversation tests read
 * numbered conversations from the shipped file. The collection attribute keeps this class from
 * running in parallel with the other classes in the GameConfig collection, since all of them touch
 * static state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// Named controls over the frame states, the XACT sound engine with the shipped banks,
    /// conversations from Conversations.xml, and the HUD's safe-region placement.
    /// </summary>
    [Collection("GameConfig")]
    public class InputSoundHudTests
    {
        /// <summary>
        /// Lets MonoGame free the sound instances that have finished: the game tests run frames
        /// without the host's FrameworkDispatcher.Update, so theirs pile up to the play limit.
        /// </summary>
        public InputSoundHudTests()
        {
            FrameworkDispatcher.Update();
        }

        /// <summary>
        /// Steps InputHelper one frame with the given keys down.
        /// </summary>
        static void Frame(params Keys[] keys)
        {
            // Each call is one frame, and pressed-versus-held answers come from comparing
            // consecutive calls.
            InputHelper.Update(new KeyboardState(keys));
        }

        static GameControls Controls(PlayerDevice device)
        {
            // A delay of 0 drops any input delay left by an earlier test, and the empty frame
            // makes the next key frame count as a fresh press.
            InputHelper.InputTime = 0;
            Frame();
            GameControls controls = new GameControls(device, null);
            controls.AddInput("Jump", Keys.X, GamePadKeys.A);
            controls.AddInput("Left", Keys.Left, GamePadKeys.DPADLEFT);
            return controls;
        }

        #region Input

        [Fact]
        public void ControlIsPressedOnItsFirstFrameHeldWhileDownAndOffWhenReleased()
        {
            GameControls controls = Controls(PlayerDevice.Player1);

            Frame(Keys.X);
            // Lookups ignore case, so jump finds Jump. The second index picks held (true) or newly
            // pressed (false), and the one-argument form is also true on the first frame.
            Assert.True(controls["jump", false]);
            Assert.True(controls["Jump", true]);
            Assert.True(controls["Jump"]);

            Frame(Keys.X);
            // On a second frame with X down the key is no longer a new press but is still held.
            Assert.False(controls["Jump", false]);
            Assert.True(controls["Jump", true]);

            Frame();
            Assert.False(controls["Jump", false]);
            Assert.False(controls["Jump", true]);
            // An unbound name such as Kill reads false rather than throwing.
            Assert.False(controls["Kill", true]);
        }

        [Theory]
        [InlineData(PlayerDevice.Player1, true)]
        [InlineData(PlayerDevice.Keyboard, true)]
        [InlineData(PlayerDevice.None, true)]
        [InlineData(PlayerDevice.Trooper, false)]
        [InlineData(PlayerDevice.Device2, false)]
        public void OnlyPlayerOneDevicesReadTheKeyboard(PlayerDevice device, bool readsKeyboard)
        {
            GameControls controls = Controls(device);
            Frame(Keys.Left);

            // Player1, Keyboard and None read the Left key and report Player1Index; Trooper and
            // Device2 do not read it and report Player2Index.
            Assert.Equal(readsKeyboard, controls["Left", true]);
            Assert.Equal(readsKeyboard ? InputHelper.Player1Index : InputHelper.Player2Index, controls.PlayerIndex);
        }

        [Fact]
        public void DisabledControlsReadOnlyWhatAScriptFeeds()
        {
            GameControls controls = Controls(PlayerDevice.Player1);
            controls.Enable = false;
            // With Enable off, a real X press is ignored.
            Frame(Keys.X);
            Assert.False(controls["Jump", true]);

            // FeedInput marks the binding down as a script would. The empty frame in between shows
            // the fed state survives a frame with no keys pressed.
            controls.Keys("left").FeedInput();
            Frame();
            Assert.True(controls["Left", true]);
            Assert.True(controls["Left"]);

            controls.Keys("Left").UnfeedInput();
            // UnfeedInput takes effect at once, with no frame in between.
            Assert.False(controls["Left", true]);
        }

        [Fact]
        public void InputDelayHoldsBackNewPressesUntilItRunsOut()
        {
            GameControls menu = Controls(PlayerDevice.Player1);
            GameControls unchecked_ = Controls(PlayerDevice.Player1);
            unchecked_.UseCheckInput = false;
            // Set after both Controls calls, since each of them resets the delay to 0.
            InputHelper.InputTime = 2;

            Frame(Keys.X);
            // A frame counts the delay down by one. The checked control hides the new press but
            // still reports it as held, while the control with UseCheckInput off sees the press.
            Assert.Equal(1, InputHelper.InputTime);
            Assert.False(menu["Jump", false]);
            Assert.True(menu["Jump", true]);
            Assert.True(unchecked_["Jump", false]);

            Frame();
            Frame(Keys.X);
            // Two more frames bring the delay to 0, so the next fresh press of X gets through.
            Assert.Equal(0, InputHelper.InputTime);
            Assert.True(menu["Jump", false]);
        }

        [Fact]
        public void ResetGivesThePlayersTheirOwnPadsBack()
        {
            // Swaps the indices first, so the reset has something to undo.
            InputHelper.Player1Index = PlayerIndex.Two;
            InputHelper.Player2Index = PlayerIndex.One;

            InputHelper.ResetControllerIndexBindings();

            Assert.Equal(PlayerIndex.One, InputHelper.Player1Index);
            Assert.Equal(PlayerIndex.Two, InputHelper.Player2Index);
            // Only a lower bound is asserted: at least one device counts as connected.
            Assert.True(InputHelper.NumDevicesConnected >= 1);
        }

        #endregion

        #region Sound

        [Fact]
        public void KeptCuePlaysPausesAndStops()
        {
            Cue cue = SoundEngine.GetCue("charge2");
            Assert.Equal("charge2", cue.Name);
            cue.Play();
            // The engine is updated once after Play before IsPlaying is read.
            SoundEngine.Update();
            Assert.True(cue.IsPlaying);

            // The pause menu pauses the playing effects and leaves new ones alone.
            SoundEngine.DisableSoundEffects();
            Assert.True(cue.IsPaused);
            SoundEngine.EnableSoundEffects();
            Assert.False(cue.IsPaused);

            // Stopped immediately and disposed, since the test obtained this cue itself.
            cue.Stop(AudioStopOptions.Immediate);
            Assert.True(cue.IsStopped);
            cue.Dispose();
        }

        [Fact]
        public void PlayCueReplacesACueThatHasAlreadyPlayed()
        {
            Cue cue = SoundEngine.GetCue("swordblock");
            // The cue is passed by ref. Once it has played, a second call puts a new cue of the
            // same name into the variable, and first still holds the old object.
            SoundEngine.PlayCue(ref cue);
            Cue first = cue;

            SoundEngine.PlayCue(ref cue);

            Assert.NotSame(first, cue);
            Assert.Equal("swordblock", cue.Name);
            Assert.True(cue.IsPlaying);
        }

        [Fact]
        public void UnknownCueNamesPlaySilence()
        {
            // An unknown name must not throw on play, and asking for it returns the cue named
            // silence.
            SoundEngine.PlaySound("nosuchcue");
            Assert.Equal("silence", SoundEngine.GetCue("nosuchcue").Name);
        }

        [Fact]
        public void BackgroundMusicSwitchesPausesAndResumes()
        {
            SoundEngine.SetBGM("inva_boss");
            SoundEngine.PlayBGM();
            Cue boss = SoundEngine.BGM;
            Assert.Equal("inva_boss", boss.Name);
            Assert.True(boss.IsPlaying);

            SoundEngine.PauseBGM();
            Assert.True(boss.IsPaused);
            // Setting the same name while paused and playing again resumes the same cue rather
            // than making a new one.
            SoundEngine.SetBGM("inva_boss");
            SoundEngine.PlayBGM();
            Assert.Same(boss, SoundEngine.BGM);
            Assert.False(boss.IsPaused);

            SoundEngine.SetBGM("inva_sewers");
            // Switching to another name leaves the old cue either stopped or disposed, and either
            // is accepted.
            Assert.True(boss.IsDisposed || boss.IsStopped);
            SoundEngine.PlayBGM();
            Assert.Equal("inva_sewers", SoundEngine.BGM.Name);
            Assert.True(SoundEngine.BGM.IsPlaying);
            // Leaves the music paused, not playing on into later tests.
            SoundEngine.PauseBGM();
        }

        #endregion

        #region Conversation

        [Fact]
        public void ConversationShowsItsLinesInOrderThenExpires()
        {
            // Clears the keyboard state so no key left down from an earlier frame can advance the
            // conversation.
            Frame();
            // The true flag makes this conversation pause the game; conversation 11 below is
            // started with false and does not.
            Conversation.StartConversation(7, true);
            Assert.Equal("Conversation 7, line 1.", Conversation.Message);
            Assert.True(Conversation.MessageShown);
            Assert.True(Conversation.PausesGame);
            Assert.False(Conversation.Expired);

            Conversation.Update(Conversation.LineTime - 1);
            Assert.Equal("Conversation 7, line 1.", Conversation.Message);
            Conversation.Update(1);
            Assert.Equal("Conversation 7, line 2.", Conversation.Message);

            // A further full LineTime after the last line ends the conversation and clears its
            // message and its pause.
            Conversation.Update(Conversation.LineTime);
            Assert.True(Conversation.Expired);
            Assert.False(Conversation.MessageShown);
            Assert.Null(Conversation.Message);
            Assert.False(Conversation.PausesGame);
        }

        [Fact]
        public void EnterMovesTheConversationOnOncePerPress()
        {
            Frame();
            Conversation.StartConversation(11, false);
            Assert.False(Conversation.PausesGame);

            Frame(Keys.Enter);
            // Update(0) adds no time, so only the Enter press can move the line on. Enter still
            // down on the next frame is not a new press, so the line stays.
            Conversation.Update(0);
            Assert.Equal("Conversation 11, line 2.", Conversation.Message);
            Frame(Keys.Enter);
            Conversation.Update(0);
            Assert.Equal("Conversation 11, line 2.", Conversation.Message);
        }

        [Fact]
        public void ConversationWithNoLinesExpiresAtOnce()
        {
            // Conversation 999 has no lines, so it ends as soon as it starts.
            Conversation.StartConversation(999, true);

            Assert.True(Conversation.Expired);
            Assert.False(Conversation.MessageShown);
        }

        #endregion

        #region HUD

        /// <summary>
        /// A hero whose class name marks it a trooper, with health set by the test.
        /// </summary>
        class HudTrooper : BipedalCharacter, Hero
        {
            public HudTrooper(ObjectLayer layer) : base(layer, 10) { }
            /// <summary>
            /// Writes health directly, so the bar can be tested with values below zero.
            /// </summary>
            public float HealthNow { set { health = value; } }
            public BipedalCharacter Character { get { return this; } }
            public GameControls Controls { get { return null; } }
            public int EnemiesKilled { get { return 0; } }
            public int FullCharges { get { return 0; } }
            public int Lives { get { return 1; } }
            public PlayerDevice PlayerDevice { get { return PlayerDevice.Player1; } }
            protected override float iceResistance { get { return 0; } }
        }

        [Fact]
        public void HudShowsTheOwnersHealthOnItsOwnLayersUntilDisposed()
        {
            SceneManager scene = new SceneManager(TestDevice.Graphics);
            ObjectLayer layer = new ObjectLayer(scene, Vector3.Zero, new Camera(Vector3.Zero, Vector3.Zero, 640, 360), 1, "Objects");
            scene.AddLayer(layer);
            HudTrooper hero = new HudTrooper(layer);

            CharacterHud hud = new CharacterHud(hero);
            Assert.True(hud.IsTropper);
            // The HUD adds its own HudLayer, deeper than the object layer, plus a HudTextLayer.
            TileLayer tiles = (TileLayer)scene.FindLayer("HudLayer", true);
            Assert.True(tiles.Depth > layer.Depth);
            Assert.NotNull(scene.FindLayer("HudTextLayer", true));

            // The first tile of the HUD layer is the health bar. For example, health 5 scales it
            // to 5 times BarUnit, and negative health gives a scale of 0, not a negative one.
            Tile bar = tiles.Tiles[0];
            hero.HealthNow = 5;
            hud.Update();
            Assert.Equal(5 * HudBar.BarUnit, bar.Scale.X);
            hero.HealthNow = -3;
            hud.Update();
            Assert.Equal(0f, bar.Scale.X);

            hud.SetVisible(false);
            Assert.False(bar.Visible);
            // Dispose removes both HUD layers from the scene.
            hud.Dispose();
            Assert.Null(scene.FindLayer("HudLayer", true));
            Assert.Null(scene.FindLayer("HudTextLayer", true));
        }

        #endregion

        #region HUD placement

        [Fact]
        public void LayoutsFitTheMiddleNineTenthsOfTheBackBuffer()
        {
            Vector2 result = Vector2.Zero;
            // The region is the middle 90 percent of 1280 by 720: 5 percent margins of 64 and 36
            // leave 1152 by 648.
            Assert.Equal(new Rectangle(64, 36, 1152, 648), HudScale.UISafeRegion);

            // Dimensions scale by 0.9, so 1280 by 720 becomes 1152 by 648.
            HudScale.ConvertScreenDimensions(new Vector2(1280, 720), ref result);
            Assert.Equal(new Vector2(1152, 648), result);
            // Positions scale by 0.9 and then shift by the region's corner: 1280 times 0.9 plus 64
            // is 1216, and 0 plus 36 is 36.
            HudScale.ConvertScreenPosition(new Vector2(1280, 0), ref result);
            Assert.Equal(new Vector2(1216, 36), result);

            // Camera positions scale by 0.9 and shift by half the margins: 640 times 0.9 plus 32
            // is 608, and 360 times 0.9 plus 18 is 342.
            HudScale.ConvertCameraPosition(new Vector2(640, 360), ref result);
            Assert.Equal(new Vector2(608, 342), result);
            Assert.Equal(new Vector2(32, 18), HudScale.CameraScaleSafeRegionTL);
        }

        #endregion
    }
}
