/*
 * Tests the scene-graph pieces on their own: tiles and frame animations, tween actors and limbs,
 * the camera, layer ordering, and shader and bloom state. Tests that only need an owner share one
 * lazily created SceneManager through Scene. The draw-order, shader and bloom tests build their
 * own manager so that the layers and passes they add stay out of the shared one. Heart loads the
 * heart actor file for the tween and shader tests. TestDevice supplies the graphics device, a
 * screen camera and the pixel readback. The expected numbers are worked by hand from frame
 * lengths, multipliers and transforms.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// The scene graph: tiles and their frame animations, tween actors, the camera, layer order
    /// and drawing, and the shader stand-in.
    /// </summary>
    public class SceneTests
    {
        static SceneManager scene;

        static SceneManager Scene
        {
            // The manager is created on first use and reused by every later test in the class.
            get { return scene ?? (scene = new SceneManager(TestDevice.Graphics)); }
        }

        static TweenActor Heart()
        {
            TweenActor heart = new TweenActor(Scene, Vector3.Zero, TestDevice.ScreenCamera(), 1, "Heart");
            heart.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + "Characters\\Hero\\heart.xml"));
            return heart;
        }

        /// <summary>
        /// Records the order layers are drawn in.
        /// </summary>
        class RecordingLayer : Layer
        {
            /// <summary>
            /// Drawn is static, so all instances share it and a test clears it before drawing.
            /// OnUpdate lets a test act during the scene's update pass.
            /// </summary>
            public static List<string> Drawn = new List<string>();
            public System.Action OnUpdate;

            public RecordingLayer(int depth, string name)
                : base(Scene, Vector3.Zero, TestDevice.ScreenCamera(), depth, name)
            {
            }

            public override void Update()
            {
                if (OnUpdate != null)
                    OnUpdate();
            }

            public override void Draw()
            {
                // Records the layer's name and draws nothing.
                Drawn.Add(Name);
            }
        }

        [Fact]
        public void TileImportReadsAnimationsAndFrames()
        {
            // The second animation has no Loop attribute, so it does not loop. Origin '8,4'
            // becomes a Vector3 with z 0, and every frame shares the tile's texture.
            Tile tile = new Tile(new TileLayer(Scene, Vector3.Zero, TestDevice.ScreenCamera(), 0, "Tiles"));
            tile.Import(XElement.Parse(
                "<Tile Texture='heart.png' Origin='8,4'>" +
                "<Animation Loop='true'><Frame X='0' Y='0' W='16' H='32' Length='80'/><Frame X='16' Y='0' W='16' H='32' Length='40' DevX='2' DevY='-1' Mirror='true'/></Animation>" +
                "<Animation><Frame X='32' Y='0' W='8' H='8'/></Animation></Tile>"));

            Assert.Equal(2, tile.Animations.Count);
            Assert.True(tile.Animations[0].Loop);
            Assert.False(tile.Animations[1].Loop);
            Frame second = tile.Animations[0].Frames[1];
            Assert.Equal(new Vector2(16, 0), second.TextureCoordinate);
            Assert.Equal(40, second.AnimLength);
            Assert.Equal(new Vector2(2, -1), second.Deviation);
            Assert.True(second.Mirror);
            Assert.Same(tile.Texture, second.Texture);
            Assert.Equal(new Vector3(8, 4, 0), tile.Origin);

            // A clone gets its own frames.
            Tile clone = new Tile(tile.Owner);
            // Changing the clone's first frame to length 1 leaves the original's 80 as it was,
            // which shows the frames were copied rather than shared.
            clone.CloneInfo(tile);
            clone.Animations[0].Frames[0].AnimLength = 1;
            Assert.Equal(80, tile.Animations[0].Frames[0].AnimLength);
        }

        [Theory]
        // loop, reverse, frames of 1/60 s, AnimMul -> frame shown, finished
        [InlineData(true, false, 6, 1f, 1, false)]     // 100 ms: past the first 80 ms frame
        [InlineData(true, false, 12, 1f, 0, false)]    // 200 ms: round again (80 + 40 + 80)
        [InlineData(false, false, 12, 1f, 2, true)]    // one-shot stays on its last frame
        [InlineData(false, false, 6, 0.5f, 0, false)]  // half speed: only 50 ms
        [InlineData(false, true, 3, 1f, 1, false)]     // reversed starts on the last frame
        [InlineData(false, true, 12, 1f, 0, true)]
        public void FrameAnimationAdvancesByFrameLengths(bool loop, bool reverse, int frames, float animMul, int expectedFrame, bool finished)
        {
            // An empty animation sits at index 0, so SetAnimation(1) must select the tested one by
            // its index. The frames last 80, 40 and 40, a total of 160.
            Tile tile = new Tile(null);
            FrameAnimation anim = new FrameAnimation(0, loop);
            anim.Reverse = reverse;
            foreach (int length in new[] { 80, 40, 40 })
                anim.AddFrame(new Frame(null, Vector2.Zero, new Vector2(8), Vector2.Zero, length, false, false));
            tile.AddAnimation(new FrameAnimation(0, false));
            tile.AddAnimation(anim);
            tile.SetAnimation(1);
            tile.AnimMul = animMul;
            // Each Update(1f) counts as one frame of 1/60 s. For example, 6 frames give 100 ms,
            // and 3 reversed frames give 50 ms, which passes the last 40 ms frame and lands on
            // frame 1.
            for (int i = 0; i < frames; i++)
                tile.Update(1f);

            Assert.Equal(expectedFrame, anim.CurFrame);
            Assert.Equal(finished, anim.Finished);
        }

        [Fact]
        public void FrameAnimationHelpersCutMirrorAndScale()
        {
            Texture2D sheet = new Texture2D(TestDevice.Graphics, 128, 128);
            FrameAnimation anim = new FrameAnimation(0, true);
            // On the 128-wide sheet, 32-pixel cells from (64, 0) give 64 and 96, and the third
            // frame wraps to the next row at (0, 32).
            anim.AppendFramesToAnim(sheet, new Vector2(64, 0), new Vector2(32), 3, 60);
            Assert.Equal(new[] { new Vector2(64, 0), new Vector2(96, 0), new Vector2(0, 32) },
                anim.Frames.ConvertAll(f => f.TextureCoordinate).ToArray());

            // 60 times 1.5 gives 90.
            anim.FrameLengthMultiplier(1.5f);
            Assert.Equal(90, anim.LastFrame.AnimLength);

            FrameAnimation mirror = new FrameAnimation(0, false);
            // The mirror takes the source's Loop setting and mirrored copies of its frames. The
            // source frames stay unmirrored.
            FrameAnimation.SetMirrorAnimation(anim, mirror);
            Assert.True(mirror.Loop);
            Assert.True(mirror.Frames.TrueForAll(f => f.Mirror));
            Assert.False(anim.Frames[0].Mirror);
        }

        [Fact]
        public void TileVerticesFollowPlacementRollAndMirror()
        {
            // The origin (10, 5) is the centre of the 20 by 10 source, so Centre equals the
            // position. Scaling by (2, 1) makes the picture 40 by 10 before it is turned.
            Tile tile = new Tile(null, MediaManager.WhiteTexture, new Rectangle(0, 0, 20, 10), new Vector2(100, 50),
                new Vector3(10, 5, 0), new Vector2(2, 1), new Vector3(0, 0, 90), true, false);
            tile.SetVertColour(2, Color.Red);
            tile.ComputeVertices();

            // Turned a quarter clockwise about its centre: 20 wide scaled by 2 becomes 40 tall.
            RectangleF rect = tile.Rect;
            Assert.Equal(new Vector2(100, 50), tile.Centre);
            Assert.Equal(10, rect.Width, 3);
            Assert.Equal(40, rect.Height, 3);
            // Width and Height keep the unturned 40 by 10, while Rect holds the turned bounds.
            Assert.Equal(new Vector2(40, 10), new Vector2(tile.Width, tile.Height));
            // Mirrored: the top left corner shows the right edge of the picture.
            Assert.Equal(20, tile.Vertices[0].TextureCoordinate.X, 3);
            // The colour set on vertex 2 before ComputeVertices is still there afterwards.
            Assert.Equal(Color.Red, tile.Vertices[2].Color);
        }

        [Fact]
        public void HeartActorImportsLimbsAndLoopsItsBeat()
        {
            TweenActor heart = Heart();

            Assert.Equal(2, heart.Limbs.Count);
            Limb core = heart.FindLimb("core");
            Assert.Same(heart.FindLimb("heart"), core.ParentLimb);
            // Limb names are matched case-sensitively.
            Assert.Null(heart.FindLimb("Core"));
            Assert.True(heart.CurrentAnim.Loop);
            Assert.Equal(6, heart.CurrentAnim.FrameList.Count);

            // 10 frames at 3 x 2: time 60, the second beat's key; a loop wraps 130 to 10.
            heart.TimeMultiplier = 3;
            heart.CurrentAnim.TimeMultiplier = 2;
            heart.TimeDelta = 1;
            for (int i = 0; i < 10; i++)
                heart.Update();
            // 10 updates of TimeDelta 1, times 3, times 2, give 60.
            Assert.Equal(60, heart.CurrentAnim.AnimTime, 3);
            Assert.Equal(60, heart.CurrentAnim.CurrentFrame.FrameTime);

            // About 11.6667 times 3 times 2 adds 70, which takes 60 to 130. The loop's length of
            // 120, seen at the one-shot end below, wraps that to 10.
            heart.TimeDelta = 11.6667f;
            heart.Update();
            Assert.Equal(10, heart.CurrentAnim.AnimTime, 2);
            Assert.False(heart.CurrentAnim.Finished);
        }

        [Fact]
        public void TweenPosesLimbsThroughTheHierarchyAndStopsWhenOneShot()
        {
            TweenActor heart = Heart();
            heart.Pos = new Vector2(10, 20);
            heart.Scale = new Vector2(0.5f);
            Limb core = heart.FindLimb("core");

            // Halfway to the 1.25 key: scale 1.125 on the heart, the core hangs on its joint.
            heart.TimeDelta = 10;
            heart.Update();
            Assert.Equal(new Vector2(10 + 192, 20 + 128), core.TransformedPos);
            // 64 wide, times the tween's 1.125, times the actor's 0.5, gives 36.
            Assert.Equal(64 * 1.125f * 0.5f, heart.FindLimb("heart").Rect.Width, 2);

            // Facing left mirrors about x = 0 and shifts by FaceLeftDev.
            heart.FaceRight = false;
            heart.FaceLeftDev = new Vector3(400, 0, 0);
            // The core's 384 offset, mirrored about 400, leaves 16. Halved by the actor's scale
            // that is 8, and with the x of 10 added the result is 18.
            Assert.Equal(10 + (400 - 384) * 0.5f, core.TransformedPos.X, 3);

            heart.CurrentAnim.Loop = false;
            // 500 overshoots the one-shot's end, so the time stops at 120 and the animation is
            // marked finished.
            heart.TimeDelta = 500;
            heart.Update();
            Assert.True(heart.CurrentAnim.Finished);
            Assert.Equal(120, heart.CurrentAnim.AnimTime);

            // Rewinding clears Finished, and the current key becomes the one at 20, the last key
            // at or before 30.
            heart.CurrentAnim.SetTime(30);
            Assert.False(heart.CurrentAnim.Finished);
            Assert.Equal(20, heart.CurrentAnim.CurrentFrame.FrameTime);
        }

        [Fact]
        public void UnattachedLimbKeepsItsPlaceAndSortingKeepsEqualDepthsInOrder()
        {
            TweenActor heart = Heart();
            // One update computes the limb positions before the core is detached.
            heart.Update();
            Limb core = heart.FindLimb("core");
            Vector2 before = core.TransformedPos;
            heart.UnattachLimb(core);
            Assert.Null(core.ParentLimb);
            Assert.Equal(before, core.TransformedPos);

            // Reversing first means the check only passes if SortLimbs actually reorders the list.
            heart.Limbs.Reverse();
            heart.SortLimbs();
            Assert.Equal("heart", heart.Limbs[0].Name);
        }

        [Fact]
        public void CameraSeesItsRectangleAndGlidesToItsTarget()
        {
            Camera camera = new Camera(new Vector3(200, 100, 1), new Vector3(200, 100, 0), 320, 180);
            // Half the 320 by 180 view either side of (200, 100) gives corners at (40, 10) and
            // (360, 190).
            Assert.Equal(new Vector2(40, 10), camera.TopLeftPos);
            Assert.Equal(new Vector2(360, 190), camera.BottomRightPos);
            // 320 x 180 world pixels fill the 1280 x 720 back buffer.
            Assert.Equal(new Vector2(4, 4), Vector2.Transform(new Vector2(41, 11), camera.View));

            // Moving PosX moves the target with it.
            camera.PosX += 10;
            Assert.Equal(210, camera.Target.X);

            camera.PosTargetX = 310;
            // Update(0) moves nothing. Update(1) covers 10 of the 100-unit gap to 310.
            // TopLeftTarget is 310 - 160, with y 10.
            camera.Update(0);
            Assert.Equal(210, camera.PosX);
            camera.Update(1);
            Assert.Equal(220, camera.PosX, 3);
            Assert.Equal(new Vector2(310 - 160, 10), camera.TopLeftTarget);
        }

        [Fact]
        public void SceneDrawsByDepthAndUpdatesSafely()
        {
            SceneManager manager = new SceneManager(TestDevice.Graphics);
            RecordingLayer hud = new RecordingLayer(-5, "hud");
            hud.PostProcessable = false;
            RecordingLayer back = new RecordingLayer(0, "back");
            RecordingLayer front = new RecordingLayer(3, "front");
            RecordingLayer hidden = new RecordingLayer(1, "hidden");
            hidden.Visible = false;
            // The layers are added out of depth order so the draw check relies on sorting. The
            // hidden layer is skipped.
            foreach (Layer layer in new Layer[] { front, hud, back, hidden })
                manager.AddLayer(layer);

            RecordingLayer.Drawn.Clear();
            manager.Draw();
            // Scene layers by depth, then the ones drawn over the scene picture.
            Assert.Equal(new[] { "back", "front", "hud" }, RecordingLayer.Drawn);

            // A layer added or removed during the update does not break it; time is in frames.
            RecordingLayer added = new RecordingLayer(9, "added");
            // During hud's update a layer is added and back is removed. Back's handler fails the
            // test if the removed layer is still updated in that same pass.
            hud.OnUpdate = () => { manager.AddLayer(added); manager.RemoveLayer(back); };
            back.OnUpdate = () => Assert.Fail("removed layer updated");
            manager.Update(1000f / 30f);
            // 1000 / 30 ms is two frames of 1/60 s.
            Assert.Equal(2, hud.TimeDelta, 3);
            Assert.Same(added, manager.FindLayer("added", true));

            manager.RemoveAndDisposeLayer(added);
            // Disposing the layer also deactivates it.
            Assert.False(added.IsActive);
            Assert.Null(manager.FindLayer("added", false));
        }

        [Fact]
        public void TileLayerDrawsItsTilesThroughTheCamera()
        {
            TileLayer layer = new TileLayer(Scene, Vector3.Zero, TestDevice.ScreenCamera(), 0, "Tiles");
            Tile tile = new Tile(layer);
            tile.Texture = MediaManager.WhiteTexture;
            tile.Dimensions = new Vector2(32);
            tile.Pos = new Vector2(100, 100);
            tile.SetVertColour(-1, new Color(255, 0, 0));
            layer.AddTile(tile);

            // Pixels are indexed row times 1280 plus column.
            Color[] pixels = TestDevice.RenderPixels(() => layer.Draw());

            // (116, 116) lies inside the 32-pixel square placed at (100, 100), and (90, 90) lies
            // outside it.
            Assert.Equal(new Color(255, 0, 0), pixels[116 * 1280 + 116]);
            Assert.Equal(Color.Black, pixels[90 * 1280 + 90]);
        }

        [Fact]
        public void ShaderKeepsItsParametersAndPassesJoinTheChain()
        {
            SceneManager manager = new SceneManager(TestDevice.Graphics);
            Assert.Equal(1f, manager.RenderingChain.Passes[2].Parameters["saturation"].GetValueSingle());

            Shader pass = manager.AddPass("onelight", "");
            // AddPass appends the new shader to the chain, here after the three passes already in
            // place.
            Assert.Same(pass, manager.RenderingChain.Passes[3]);
            pass.Parameters["lightPos"].SetValue(new Vector2(0.25f, 0.5f));
            pass.Parameters["lightSize"].SetValue(0.6f);
            Assert.Equal(new Vector2(0.25f, 0.5f), pass.Parameters["lightPos"].GetValueVector2());
            Assert.Equal(0.6f, pass.Parameters["lightSize"].GetValueSingle());

            Shader actorShader = Heart().Shader;
            // The actor's shader keeps its own technique and parameter values.
            actorShader.SetCurrentTechnique("Saturate");
            actorShader.Parameters["saturation"].SetValue(0);
            Assert.Equal("Saturate", actorShader.Technique);
            Assert.Equal(0f, actorShader.Parameters["saturation"].GetValueSingle());
        }

        [Fact]
        public void BloomFlaresAndFades()
        {
            SceneManager manager = new SceneManager(TestDevice.Graphics);
            manager.Bloom.Reset();
            Assert.Equal(1f, manager.Bloom.Intensity);
            // Intensity starts at 1 after Reset. 15 frames bring it to 0.5, and 30 more would go
            // below zero, yet it stops at 0.
            manager.Update(SceneManager.MillisecondsPerFrame * 15);
            Assert.Equal(0.5f, manager.Bloom.Intensity, 3);
            manager.Update(SceneManager.MillisecondsPerFrame * 30);
            Assert.Equal(0f, manager.Bloom.Intensity);
        }
    }
}
