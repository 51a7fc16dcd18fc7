/*
 * Runs a hero's bike ride through a scrolling level. The constructor sets the bike animation,
 * starts the engine cue, creates bullets, and sets up the exhaust particles and five hidden debris
 * tiles. Each Update call then moves the debris if blown up, updates bullets, scrolls the camera
 * and hero, applies input clamped to the view, and places the exhaust. Scrolling follows a
 * "Waypoints" layer when the scene has one, and otherwise runs horizontally. The exhaust particle
 * group is static and shared by all bikes: InitStatics builds it once, and FreeStatics releases
 * it.
 */
using System;

using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Invasion
{
    public class Bike
    {
        private TileLayer wayPoints;
        /// <summary>
        /// Unit vector from the camera target toward the next waypoint.
        /// </summary>
        private Vector3 scrollDir;
        /// <summary>
        /// Index of the waypoint last reached; the current target is always curWaypoint + 1.
        /// </summary>
        private int curWaypoint;
        /// <summary>
        /// One entry per debris tile, matched to tiles by index.
        /// </summary>
        protected VectorRect[] limbSpeeds;
        private Tile[] tiles;
        protected static ParticleGroup particle;
        protected BasicHero hero;
        protected float counter;
        /// <summary>
        /// When true, horizontal mode moves the camera right, and a hero who leaves the view is
        /// killed.
        /// </summary>
        protected bool cameraScrolling;
        protected bool finalEnd;
        protected Vector2 launchPos;
        protected Vector2 launchDir;
        protected bool blownUp;
        protected Cue bikeCue;
        private bool isSpeedingUp;
        protected Bullets bullets;
        protected bool jetpackScrolling;

        public bool LockControls { get; set; }
        /// <summary>
        /// Setting this to any value on a map whose name starts with BikeEscape turns camera
        /// scrolling on; the setter never turns it off.
        /// </summary>
        public bool JetpackScrolling { get { return jetpackScrolling; } set { jetpackScrolling = value; if (objectLayer.CurrentMap.Name.StartsWith("BikeEscape")) { cameraScrolling = true; } } }

        protected SceneManager sceneManager { get { return hero.SceneManager; } }
        protected ObjectLayer objectLayer { get { return hero.ObjectLayer; } }
        protected Camera camera { get { return hero.ObjectLayer.LayerCamera; } }
        protected GameControls controls { get { return hero.Controls; } }
        protected float timeDelta { get { return hero.timeDelta; } }

        /// <summary>
        /// Speed multiplier, raised while isSpeedingUp and never lowered again.
        /// </summary>
        public float scrollSpeed = 1f;
        /// <summary>
        /// Starts at the firing threshold, so the first Fire press can shoot once any time has
        /// passed.
        /// </summary>
        private float shootCounter = 10f;
        public bool IsActive = true;

        public Bike(BasicHero ownerHero)
        {
            hero = ownerHero;
            hero.SetAnimation(InvasionTrooper.anim_Bike);
            LockControls = false;
            bikeCue = SoundEngine.GetCue("bikecruising");
            bikeCue.Play();
            JetpackScrolling = false;
            cameraScrolling = false;
            bullets = new Bullets(hero, 10, "", 1, true, 3);
            launchDir = new Vector2(6, 0);
            InitParticles();
            FindWaypoints();
            // FindWayDir indexes the waypoint tiles, so it only runs when the layer exists.
            if (wayPoints != null)
                FindWayDir();
        }

        protected void FindWaypoints()
        {
            TileLayer wayPointTiles = (TileLayer)sceneManager.FindLayer("Waypoints", true);

            if (wayPointTiles != null)
            {
                wayPoints = wayPointTiles;
                // The waypoint markers steer the camera but are not drawn.
                wayPoints.Visible = false;
            }
        }
        
        protected void HandleWaypoints()
        {
            // scroll the camera and hero in waypoint direction
            camera.Position += scrollDir * timeDelta * scrollSpeed;
            // The hero moves by the same offset as the camera, so their relative position stays
            // fixed.
            hero.Pos += new Vector2(scrollDir.X, scrollDir.Y) * timeDelta * scrollSpeed;

            // if not already last waypoint, check time to go onto next one
            if (curWaypoint < wayPoints.Tiles.Count - 2)
            {
                float diff = Vector3.Distance(new Vector3(wayPoints.Tiles[curWaypoint + 1].Pos, 0), camera.Target);
                // The next waypoint counts as reached once the camera target is within 4 units of
                // it.
                if (diff < 4)
                {
                    curWaypoint++;

                    // going onto next waypoint is ongoing, so recalculate direction
                    FindWayDir();
                }
            }
        }

        protected void FindWayDir()
        {
            // Only true on the first call, from the constructor, which snaps the camera target
            // onto the first waypoint.
            if (curWaypoint == 0)
            {
                camera.PosTargetX = wayPoints.Tiles[curWaypoint].PosX;
                camera.PosTargetY = wayPoints.Tiles[curWaypoint].PosY;
            }

            // Measured from the camera target rather than the previous waypoint, so any overshoot
            // is corrected on the next leg.
            scrollDir = new Vector3(wayPoints.Tiles[curWaypoint + 1].Pos, 0) - camera.Target;
            scrollDir.Normalize();
        }

        public static void FreeStatics()
        {
            if (particle != null) { particle.Dispose(); particle = null; }
        }

        public static void InitStatics(ObjectLayer objectLayer)
        {
            // Later calls reuse the existing group, so every bike shares the same exhaust.
            if (particle == null)
            {
                particle = new ParticleGroup(objectLayer);
                string inputFilename = @"Effects\\bikeexhaust.xml";
                inputFilename = StringHelper.Home + inputFilename;
                var root = WimbledonGlobal.GetRootNode(inputFilename);
                particle.Import(root);
                // Emission starts off; UpdateScroll turns it on during jetpack scrolling.
                particle.AllAutoAdding = false;
            }
        }

        protected void InitParticles()
        {
            InitStatics(objectLayer);
            particle.AllVisible = true;

            tiles = new Tile[5];
            Texture2D texture = sceneManager.Media.CreateTexture2DFromFile("boho.png");
            Rectangle rect = new Rectangle(736, 352, 26, 23);

            tiles[0] = new Tile(objectLayer.TileLayer, texture, rect, Vector2.Zero, new Vector3(rect.Width / 2, rect.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            rect = new Rectangle(768, 352, 26, 20);
            tiles[1] = new Tile(objectLayer.TileLayer, texture, rect, Vector2.Zero, new Vector3(rect.Width / 2, rect.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            rect = new Rectangle(800, 352, 33, 15);
            tiles[2] = new Tile(objectLayer.TileLayer, texture, rect, Vector2.Zero, new Vector3(rect.Width / 2, rect.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            rect = new Rectangle(736, 384, 35, 15);
            tiles[3] = new Tile(objectLayer.TileLayer, texture, rect, Vector2.Zero, new Vector3(rect.Width / 2, rect.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            rect = new Rectangle(800, 384, 39, 16);
            tiles[4] = new Tile(objectLayer.TileLayer, texture, rect, Vector2.Zero, new Vector3(rect.Width / 2, rect.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);

            // Must be allocated before FindLimbSpeeds, which fills it by index.
            limbSpeeds = new VectorRect[tiles.Length];
            FindLimbSpeeds();
            
            for (int i = 0; i < 5; i++)
            {
                objectLayer.TileLayer.AddTile(tiles[i]);
                // Debris stays hidden until BlowUp shows it.
                tiles[i].Visible = false;
            }
            
            particle.AllAutoAdding = false;
            particle.LowestDepth = 0;

            particle.AddToScene();
        }

        public void Dispose()
        {
            // The static particle group is left alone; FreeStatics releases it separately.
            for (int i = 0; i < tiles.Length; i++) { objectLayer.TileLayer.RemoveTile(tiles[i]); tiles[i] = null; }
            bullets.Dispose();
            bikeCue.Dispose();
        }

        protected void FindLimbSpeeds()
        {
            int xForce = 14;
            int yForce = 10;

            for (int i = 0; i < tiles.Length; i++)
            {
                // X comes from Gus.NextInt(-14, 15) and Y from Gus.NextInt(-10, -5). Positive Y
                // points down here, since HandleBlownUp adds to Y as gravity, so every piece
                // starts moving upward.
                limbSpeeds[i] = new VectorRect(Gus.NextInt(-xForce, xForce + 1), Gus.NextInt(-yForce, -yForce / 2), tiles[i]);
            }
        }

        public void Update()
        {
            // The rest of Update still runs while blown up; only camera scrolling pauses, in
            // UpdateScroll.
            if (blownUp) { HandleBlownUp(); }

            bullets.Update();
            UpdateScroll();
            HandleControls();
            UpdatePos();
        }

        protected void HandleBlownUp()
        {
            int i = 0;
            for (i = 0; i < limbSpeeds.Length; i++)
            {
                // Gravity of 0.07 per time unit, with fall speed capped at 8.
                limbSpeeds[i].Y += 0.07f * objectLayer.TimeDelta;
                limbSpeeds[i].Update(objectLayer.Terrain);

                if (limbSpeeds[i].Y > 8) { limbSpeeds[i].Y = 8; }
            }
            // move pieces
            float xMove = objectLayer.TimeDelta * 0.5f;
            for (int i2 = 0; i2 < tiles.Length; i2++)
            {
                tiles[i2].Pos += limbSpeeds[i2].Pos * xMove;
            }

            // spin  pieces
            xMove *= 2.5f;
            for (int i3 = 0; i3 < tiles.Length; i3++)
            {
                tiles[i3].Roll += limbSpeeds[i3].X * xMove;
            }
        }

        public void BlowUp(bool dead)
        {
            blownUp = true;

            for (int i = 0; i < 5; i++)
            {
                tiles[i].Visible = true;
                // Every piece starts at the hero's centre and spreads out from there using
                // limbSpeeds.
                tiles[i].Pos = hero.CentrePos;
            }
            // only make main body tile invisible if they die
            if (dead) { hero.Tile.Visible = false; }

            particle.AllAutoAdding = false;
            bikeCue.Pause();
            SoundEngine.PlaySound("GrenadeLauncherExplosion");
        }

        public void Resuscitate()
        {
            blownUp = false;

            for (int i = 0; i < 5; i++)
            {
                tiles[i].Visible = false;
            }

            particle.AllAutoAdding = true;
            hero.Tile.Visible = true;
            bikeCue.Resume();
            // New random speeds, since HandleBlownUp has changed the old ones through gravity.
            FindLimbSpeeds();
            hero.SetAnimation(InvasionTrooper.anim_Bike);
        }

        protected void UpdateScroll()
        {
            if (objectLayer.CurrentMap.Name.Equals("BikeEscape1", StringComparison.OrdinalIgnoreCase))
            {
                // Each BikeEscape map stops camera scrolling once the camera passes that map's X
                // limit.
                if (camera.PosX > 4660)
                {
                    cameraScrolling = false;
                }
            }

            if (objectLayer.CurrentMap.Name.Equals("BikeEscape2", StringComparison.OrdinalIgnoreCase))
            {
                if (camera.PosX > 6006)
                {
                    cameraScrolling = false;
                }
            }

            if (objectLayer.CurrentMap.Name.Equals("BikeEscape3", StringComparison.OrdinalIgnoreCase))
            {
                if (camera.PosX > 6006)
                {
                    cameraScrolling = false;
                }
            }

            // Break scroller
            if (!isSpeedingUp)
            {
                // The speed-up only starts while the camera X is between 1220 and 2000 on
                // BikeEscape2.
                if (camera.PosX > 1220 && camera.PosX < 2000 && objectLayer.CurrentMap.Name.Equals("BikeEscape2", StringComparison.OrdinalIgnoreCase))
                {
                    isSpeedingUp = true;
                }
            }

            if (objectLayer.CurrentMap.Name.Equals("BikeEscape4", StringComparison.OrdinalIgnoreCase))
            {
                if (camera.PosX > 6006)
                {
                    cameraScrolling = false;
                }
            }

            if (isSpeedingUp)
            {
                if (camera.PosX > 2000)
                {
                    isSpeedingUp = false;
                }

                // Grows by 0.015 per time unit until the camera passes X 2000. For example, 60
                // time units adds 0.9. scrollSpeed is not reset afterwards.
                scrollSpeed += timeDelta * 0.015f;
            }

            // Waypoints for more complex camera scrolling
            if (wayPoints != null)
            {
                HandleWaypoints();
            }
            else // Basic horizontal scrolling
            {
                // Ongoing camera scrolling
                if (cameraScrolling && !blownUp)
                {
                    // The camera holds still while blown up.
                    camera.PosX += (scrollSpeed * timeDelta);
                }

                // Hero 2 scrolling
                if (JetpackScrolling)
                {
                    // Scroll hero with camera
                    if (!hero.Collision.Right) { hero.PosX += (scrollSpeed * timeDelta); }
                    // Exhaust is emitted only while the hero is scrolled along with the camera and
                    // not blown up.
                    if (!blownUp) { particle.AllAutoAdding = true; }
                }
                else
                {
                    particle.AllAutoAdding = false;
                }
            }

            // Death if hero outside screen
            if (cameraScrolling && !objectLayer.SwitchingMap)
            {
                // The hero dies when its right edge (PosX plus character width) is left of the
                // view, its left edge is past the right side, or it is below the bottom. It then
                // takes 500 damage and is placed at the camera position.
                if (hero.PosX + hero.Character.Rect.Dimensions.X < camera.TopLeftPos.X ||
                    hero.PosX > camera.BottomRightPos.X ||
                    hero.PosY > camera.BottomRightPos.Y)
                {
                    hero.ForceTakeDamage(null, 500, false);
                    hero.Pos = new Vector2(camera.Position.X, camera.Position.Y);
                }
            }
        }

        protected void HandleControls()
        {
            if (finalEnd || LockControls) { return; }

            // Vertical movement is 2 per time unit and horizontal is 3.
            float yMove = timeDelta * 2;
            float xMove = timeDelta * 3;

            shootCounter += timeDelta;

            // Firing is limited to once per 10 time units. Shots start 40 right and 10 up from the
            // hero centre and travel along launchDir (6, 0).
            if (controls["Fire", true] && shootCounter > 10)
            {
                launchPos = hero.CentrePos;
                launchPos.X += 40;
                launchPos.Y -= 10;
                shootCounter = 0;
                bullets.Launch(launchPos, launchDir);
            }

            if (controls["Left", true]) { if (hero.PosX > camera.TopLeftPos.X && !hero.Collision.Left) { hero.PosX -= xMove; } }
            // 32 is used as the hero width, so the right edge stays inside the view.
            if (controls["Right", true]) { if (hero.PosX + 32 < camera.BottomRightPos.X && !hero.Collision.Right) { hero.PosX += xMove; } }
            if (controls["Up", true]) { if (hero.PosY > camera.TopLeftPos.Y) { hero.PosY -= yMove; } }
            // Crawl moves the hero down, stopping 40 units above the bottom of the view.
            if (controls["Crawl", true]) { if (hero.PosY < camera.BottomRightPos.Y - 40) { hero.PosY += yMove; } }
        }



        protected void UpdatePos()
        {
            // Adds a small vertical bob of at most 0.02 per call.
            hero.PosY += (float)Math.Sin(TimeHelper.GetRandTicks * 0.007f) * 0.02f;

            Vector2 pos = hero.CentrePos;
            pos.X -= 30;
            pos.Y += 2;

            // Runs after HandleControls, so the exhaust follows the hero's final position, 30 left
            // and 2 below its centre.
            Bike.particle.AllPos = pos;
        }
    }
}
