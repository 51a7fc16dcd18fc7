/*
 * Runs a boss enemy that rides a bike, with its contact damage gated by a BikeBossAI, and plays a
 * two-phase death. Destroy marks the boss dead, picks a drift direction and has the AI detonate.
 * HandleDeath then floats and wobbles the sprite toward the camera, re-aiming every 30 time units,
 * until the death counter passes 200. At that point BlowUp shows five segment tiles that the
 * constructor prepared hidden, and HandleBlownUp flings them under gravity while the AI's first
 * bomb explosion plays. Dispose removes those segment tiles from the tile layer.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Final Bike Boss
    /// </summary>
    class BikeBoss : BipedalEnemy
    {
        #region Data

        protected override float iceResistance
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Facing is read from the sprite's mirror flag, which FindDeathDir sets, so an unmirrored
        /// tile means facing right.
        /// </summary>
        public override bool FaceRight
        {
            get
            {
                return !tile.MirrorHorizontal;
            }
        }

        /// <summary>
        /// deathdir is the unit drift direction while dying; counter times how long the current
        /// direction has been used.
        /// </summary>
        protected Vector2 deathdir;
        protected float counter;

        /// <summary>
        /// deathCounter accumulates time since death and triggers the blow-up once it passes 200.
        /// limbSpeeds holds one motion record per segment, index-matched to tiles. blownUp switches
        /// HandleDeath over to segment physics.
        /// </summary>
        protected float deathCounter;
        protected VectorRect[] limbSpeeds;
        Tile[] tiles;
        protected bool blownUp;

        #endregion

        #region Setup

        public BikeBoss(ObjectLayer objectLayer, int maximumHealth, int enemyLevel) :
            base(objectLayer, maximumHealth, enemyLevel) 
        {
            // The maximumHealth argument is ignored, and health and its ceiling are always 90.
            health = maxHealth = 90;
            // LoadTile must run first because it creates the main tile and masks; InitSegments
            // then adds the five hidden segment tiles to the same tile layer.
            LoadTile();

            isUnflinching = true;

            ai = new BikeBossAI(this, "");

            InitSegments();
        }

        public override bool CanUpdateAI()
        {
            // After death the AI keeps running while it is in the dead speed-up state; in every
            // other case the base check decides.
            if (isDead && ai.State == BikeBossAI.bikeBossDeadState_bikeSpeedUp)
            {
                return true;
            }
            return base.CanUpdateAI();
        }

        /// <summary>
        /// Divides up the enemy sprites into segments for the future explosion
        /// </summary>
        protected void InitSegments()
        {
            // Each segment is a sub-rectangle of one texture, with its origin at its own centre so
            // it spins in place. The halves use integer division, so the 26×23 piece pivots at
            // (13, 11).
            tiles = new Tile[5];

            Texture2D tex = SceneManager.Media.CreateTexture2DFromFile("boho.png");
            Rectangle r = new Rectangle(736, 352, 26, 23);
            tiles[0] = new Tile(ObjectLayer.TileLayer, tex, r, Vector2.Zero, new Vector3(r.Width / 2, r.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            r = new Rectangle(768, 352, 26, 20);
            tiles[1] = new Tile(ObjectLayer.TileLayer, tex, r, Vector2.Zero, new Vector3(r.Width / 2, r.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            r = new Rectangle(800, 352, 33, 15);
            tiles[2] = new Tile(ObjectLayer.TileLayer, tex, r, Vector2.Zero, new Vector3(r.Width / 2, r.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            r = new Rectangle(736, 384, 35, 15);
            tiles[3] = new Tile(ObjectLayer.TileLayer, tex, r, Vector2.Zero, new Vector3(r.Width / 2, r.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);
            r = new Rectangle(800, 384, 39, 16);
            tiles[4] = new Tile(ObjectLayer.TileLayer, tex, r, Vector2.Zero, new Vector3(r.Width / 2, r.Height / 2, 0), Vector2.One, Vector3.Zero, false, false);

            // Speeds are created before the tiles are added, so each segment has its motion ready
            // when BlowUp makes it visible.
            limbSpeeds = new VectorRect[tiles.Length];
            FindLimbSpeeds();

            for (int i = 0; i < 5; i++)
            {
                ObjectLayer.TileLayer.AddTile(tiles[i]);
                // Segments stay hidden until BlowUp.
                tiles[i].Visible = false;
            }
        }

        protected void FindLimbSpeeds()
        {
            int tempHFac = 14;
            int tempUpFac = 10;
            for (int i = 0; i < tiles.Length; i++)
            {
                // The horizontal speed is a random whole number drawn between -14 and 15. Both
                // vertical bounds are negative (-10 and -5), so every segment starts moving
                // upward.
                limbSpeeds[i] = new VectorRect(Gus.NextInt(-tempHFac, tempHFac + 1), Gus.NextInt(-tempUpFac, -tempUpFac / 2), tiles[i]);
            }
        }

        protected void HandleBlownUp()
        {
            (ai as BikeBossAI).Bombs[0].Explosion.Update();
            for (int i = 0; i < limbSpeeds.Length; i++)
            {
                // Gravity adds 0.07 per unit of time to each vertical speed, and the speed is
                // capped at 8 after the terrain update. With TimeDelta 1, a segment starting at
                // -10 reaches the cap after about 258 frames.
                limbSpeeds[i].Y += ObjectLayer.TimeDelta * 0.07f;
                limbSpeeds[i].Update(ObjectLayer.Terrain);
                if (limbSpeeds[i].Y > 8)
                {
                    limbSpeeds[i].Y = 8;
                }
            }

            // Positions move by half the speed per unit of time, and rotation uses 2.5 times that
            // factor. A segment with X speed 8 therefore turns by 10 per unit of time when
            // TimeDelta is 1.
            float factor = ObjectLayer.TimeDelta * 0.5f;
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Pos = tiles[i].Pos + limbSpeeds[i].Pos * factor;
            }
            factor *= 2.5f;
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Roll = tiles[i].Roll + limbSpeeds[i].X * factor;
            }
        }

        public void BlowUp(bool dead)
        {
            // All five segments appear at the boss centre at once; the main sprite is hidden only
            // when dead is true.
            blownUp = true;
            for (int i = 0; i < 5; i++)
            {
                tiles[i].Visible = true;
                tiles[i].Pos = CentrePos;
            }
            if (dead)
            {
                tile.Visible = false;
            }
        }
        protected void LoadTile()
        {
            tile = new Tile(ObjectLayer.TileLayer, SceneManager.Media.CreateTexture2DFromFile("bikeenemy.png"), 
                new Rectangle(0, 64, 96, 64), Vector2.Zero, Vector3.Zero, Vector2.One, Vector3.Zero, false, false);
            tile.Origin = new Vector3(36, 48, 0);

            standardMaskInfo = new RectMaskInfo(new Vector2(0, 42), new Vector2(70, 12));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));
            bodyMask = new RectangularMask(this, standardMaskInfo.dev, standardMaskInfo.dimensions, 100);
            // The body mask's terrain object is disabled and gravity is ignored, so terrain
            // collision and gravity do not move the bike.
            bodyMask.TerrainObject.IsActive = false;
            ignoreGravity = true;
            MaskIgnoreGravity = true;
            ObjectLayer.TileLayer.AddTile(tile);
            
        }

        public override void Destroy()
        {
            // Zeroing counter before FindDeathDir gives the first drift direction a full 30 time
            // units.
            states.Clear();
            health = 0;
            isDead = true;
            counter = 0;
            FindDeathDir();
            (ai as BikeBossAI).Detonate();
            ai.DisableEffects();

        }

        public override void Dispose()
        {
            // The AI is disposed before the segment tiles are removed; base.Dispose runs last.
            ai.Dispose();

            for (int i = 0; i < tiles.Length; i++)
            {
                ObjectLayer.TileLayer.RemoveTile(tiles[i]);
            }
            base.Dispose();
        }
        #endregion

        #region Update



        #region Death

        protected void FindDeathDir()
        {
            // The direction points from the boss centre to the camera position and is shifted by a
            // random multiple of 16 on each axis before normalising. The sprite is mirrored when
            // the X component is zero or negative.
            deathdir = new Vector2(camera.PosX, camera.PosY) - CentrePos;
            deathdir.X += (Gus.NextInt(-5, 6) * 16);
            deathdir.Y += (Gus.NextInt(-5, 6) * 16);
            deathdir.Normalize();
            tile.MirrorHorizontal = !(deathdir.X > 0);
        }

        protected override void HandleDeath()
        {
            if (!isDead) { return; }
            deathCounter += timeDelta;
            // This block runs once, because BlowUp sets blownUp and later frames skip it.
            if (deathCounter > 200 && !blownUp)
            {
                BlowUp(true);
                (ai as BikeBossAI).SetOpeningDoors();
                (ai as BikeBossAI).Bombs[0].Explosion.Trigger(new Vector3(CentrePos, 0));

                SoundEngine.PauseBGM();
                Conversation.StartConversation(28, true);
            }
            if (blownUp)
            {
                HandleBlownUp();
                return;
            }
            // Before the blow-up the boss drifts along deathdir at twice timeDelta.
            Pos += (deathdir * timeDelta * 2);
            counter += timeDelta;
            if (counter > 30)
            {
                FindDeathDir();
                counter = 0;
            }
            float add = timeDelta * 0.01f;
            // The vertical component is pushed further from zero each frame. With deathdir.Y 0.3
            // and add 0.01 it becomes 0.31, and -0.3 becomes -0.31. FindDeathDir resets it every
            // 30 time units.
            deathdir.Y -= (deathdir.Y > 0 ? -add : add);

            // The wobble angle swings between -8 and 8, following a sine of the tick count.
            tile.Roll = (float)Math.Sin(TimeHelper.GetRandTicks * 0.01f) * 8;
        }

        #endregion

        protected override void CheckHeroCollision()
        {
            if (isDead || !isActive) { return; }
            // Contact damage applies only while the AI reports that the bike can hurt, and then
            // every hero overlapping MainRect is hit.
            if (!(ai as BikeBossAI).CanHurtWithBike)
            {
                return;
            }
            foreach (Hero hero in objectLayer.Heroes)
            {
                if (hero.Character.IsColliding(MainRect))
                {
                    hero.TakeDamage(this, contactDamage, true);
                }
            }
        }
        #endregion
    }
}
