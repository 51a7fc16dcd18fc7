/*
 * Flies the hero on a jetpack. The constructor starts the "flamegas" cue and adds a flame particle
 * group loaded from jetpack.xml and a jetpack tile from hud.png. Each frame, Update sets the pose,
 * scrolls, reads input and places the flame and tile, in that order. On a normal map the camera
 * and hero climb together, conversation 11 starts once, and the camera stops at Y -5500 before the
 * hero flies off the top; on a crash map controls are locked and the hero climbs, drifts right and
 * clears IsActive. Dispose removes the particles and tile and disposes the cue.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Invasion
{
    public class Jetpack
    {
        protected ParticleGroup particle;
        protected BasicHero hero;
        protected Tile tile;
        protected SceneManager sceneManager { get { return hero.SceneManager; } }
        protected ObjectLayer objectLayer { get { return hero.ObjectLayer; } }
        protected Camera camera { get { return hero.ObjectLayer.LayerCamera; } }
        protected GameControls controls { get { return hero.Controls; } }
        protected float timeDelta { get { return hero.timeDelta; } }
        public bool JetpackScrolling { get; set; }
        /// <summary>
        /// Multiplier on every climb rate; it starts at 1 and UpdateScroll raises or lowers it
        /// according to camera height or crash mode.
        /// </summary>
        protected float scrollSpeed = 1f;
        protected float counter;
        protected bool cameraScrolling;
        protected bool isCrash;
        protected bool finalEnd;
        protected bool playedConvo;
        public bool IsActive = true;
        protected Cue cue;

        public Jetpack(BasicHero ownerHero, bool isCrashMap)
        {
            hero = ownerHero;
            isCrash = isCrashMap;
            if (isCrash)
            {
                objectLayer.LockHeroControls();
            }
            JetpackScrolling = true;
            cameraScrolling = true;
            
            cue = SoundEngine.GetCue("flamegas");
            cue.Play();
        
            InitParticles();
        }
        protected void InitParticles()
        {
            particle = new ParticleGroup(objectLayer);
            string particlePath = "Effects\\\\jetpack.xml";
            string absPath = StringHelper.Home + particlePath;
            XElement particleInfo = WimbledonGlobal.GetRootNode(absPath);
            particle.Import(particleInfo);
            particle.AllVisible = true;
            particle.AllAutoAdding = true;
            particle.LowestDepth = 0;
            particle.AddToScene();

            hero.SetAnimation(hero.jumpAnim);
            Texture2D tex = sceneManager.Media.CreateTexture2DFromFile("hud.png");
            tile = new Tile(objectLayer.TileLayer, tex, new Rectangle(96, 87, 32, 41),
                        Vector2.Zero, Vector3.Zero, Vector2.One, Vector3.Zero);
            objectLayer.TileLayer.AddTile(tile);
        }

        public void Dispose()
        {
            particle.RemoveFromScene();
            objectLayer.TileLayer.RemoveTile(tile);
            cue.Dispose();
        }
        public void Update()
        {
            if (!hero.IsTakingDamage && !hero.IsDead)
            {
                SetAnim();
            }
            UpdateScroll();
            HandleControls();
            UpdatePos();
        }
        protected void UpdateScroll()
        {
            // Adds a small bob of at most 0.2 * timeDelta per frame from the sine of the tick
            // count, in both modes.
            hero.PosY += (float)Math.Sin(TimeHelper.GetRandTicks * 0.01f) * 0.2f * timeDelta;

            if (!isCrash)
            {
                // After the camera stops, the hero waits until counter passes 30, then climbs at
                // three times the still-growing scroll speed; returning here skips camera movement
                // and the off-screen snap-back.
                if (finalEnd)
                {
                    counter += timeDelta;
                    if (counter > 30f)
                    {
                        scrollSpeed += timeDelta * 0.035f;
                        hero.PosY -= timeDelta * scrollSpeed * 3;
                    }
                    return;
                }
                else if (camera.PosY < -1464f && camera.PosY > -2540f)
                {
                    scrollSpeed += timeDelta * 0.035f;
                }

                if (!playedConvo && camera.PosY < -1450f)
                {
                    Conversation.StartConversation(11, false);
                    playedConvo = true;
                }

                // Past -2640 speed decays by 0.1 per unit of timeDelta until it is no longer above
                // 1; between -2540 and -2640 it holds.
                if (camera.PosY < -2640f)
                {
                    if (scrollSpeed > 1f)
                    {
                        scrollSpeed -= timeDelta * 0.1f;
                    }
                }
                float rate = 1.5f * timeDelta * scrollSpeed;
                // The camera stops on the frame it reaches -5500; the hero may still move on that
                // frame, and the finalEnd branch takes over from the next.
                if (camera.PosY <= -5500)
                {
                    cameraScrolling = false;
                    finalEnd = true;
                }
                if (cameraScrolling)
                {
                    camera.PosY -= rate;
                }
                if (JetpackScrolling)
                {
                    hero.PosY -= rate;
                }

                if (objectLayer.IsOutsideScreen(hero.MainRect) && cameraScrolling)
                {
                    hero.Pos = new Vector2(camera.Target.X, camera.Target.Y);
                }
            }
            else
            {
                // Crash mode caps the climb at 10 while speed keeps rising by 0.05 per unit of
                // timeDelta; at timeDelta 1 the rate starts at 2 and reaches the cap after about
                // 80 frames.
                float rate = 2f * timeDelta * scrollSpeed;
                if (rate > 10f)
                {
                    rate = 10f;
                }
                scrollSpeed += timeDelta * 0.05f;
                hero.PosY -= rate;
                if (hero.PosY < -32f)
                {
                    hero.PosX += timeDelta * 4f;
                }
                if (hero.PosY < -128f)
                {
                    SoundEngine.PlaySound("GrenadeLauncherExplosion");
                    IsActive = false;
                }
            }
        }
        protected void SetAnim()
        {
            if (hero.FaceRight)
            {
                hero.Tile.SetAnimation(hero.jumpAnim+1);
            }
            else
            {
                hero.Tile.SetAnimation(hero.jumpAnim);
            }
            // Pinning the last frame holds one still pose; jumpAnim + 1 is the right-facing one.
            hero.Tile.CurrentAnimation.CurFrame = hero.Tile.CurrentAnimation.NumFrames - 1;
        }
        protected void HandleControls()
        {
            if (isCrash || finalEnd)
            {
                return;
            }
            float moveSpeed = timeDelta * 1.5f;
            float horzMoveSpeed = timeDelta * 3f;
            if (controls["Left"])
            {
                hero.PosX -= horzMoveSpeed;
                if (hero.FaceRight)
                {
                    hero.Tile.SetAnimation(hero.jumpAnim);
                    hero.Tile.CurrentAnimation.CurFrame = hero.Tile.CurrentAnimation.NumFrames - 1;
                }
            }
            if (controls["Right"])
            {
                hero.PosX += horzMoveSpeed;
                if (!hero.FaceRight)
                {
                    hero.Tile.SetAnimation(hero.jumpAnim+1);
                    hero.Tile.CurrentAnimation.CurFrame = hero.Tile.CurrentAnimation.NumFrames - 1;
                }
            }
            if (controls["Up"])
            {
                // Climbing stops at the camera's top edge, and descending, which is twice as fast,
                // stops 40 above its bottom edge.
                if (hero.PosY > camera.TopLeftPos.Y)
                {
                    hero.PosY -= moveSpeed;
                }
            }
            if (controls["Crawl"])
            {
                if (hero.PosY < camera.BottomRightPos.Y - 40f)
                {
                    hero.PosY += 2f * moveSpeed;
                }
                // The first particle's AutoAdding stands for the group, since AllAutoAdding sets
                // them together; holding Crawl cuts the flame and pauses the sound.
                bool generatingParticles = particle.Particles[0].AutoAdding;
                if (generatingParticles)
                {
                    cue.Pause();
                    particle.AllAutoAdding = false;
                }
            }
            else
            {
                // The flame restarts only while the tile is visible, so after Die it stays off
                // until Resuscitate.
                bool spawningParticles = tile.Visible && !particle.Particles[0].AutoAdding;
                if (spawningParticles)
                {
                    cue.Resume();
                    particle.AllAutoAdding = true;
                }
            }
        }
        protected void UpdatePos()
        {
            // The nozzle is 16 below the hero's centre and behind him: 10 to the left when facing
            // right, 12 to the right when facing left.
            Vector2 rocketPos = hero.CentrePos;
            rocketPos.Y += 16f;
            rocketPos.X += hero.FaceRight ? -10 : 12;

            particle.AllPos = rocketPos;
            tile.MirrorHorizontal = hero.Tile.MirrorHorizontal;
            tile.Pos = hero.Pos;
            tile.PosX += hero.FaceRight ? -10 : -8;
            tile.PosY -= 4f;
        }

        public void Die()
        {
            tile.Visible = false;
            particle.AllAutoAdding = false;
            cue.Pause();
        }
        /// <summary>
        /// Only the tile comes back here; flame and sound resume through HandleControls on the next
        /// frame without Crawl held, unless crash mode or the final climb skips it.
        /// </summary>
        public void Resuscitate()
        {
            tile.Visible = true;
        }
    }
}
