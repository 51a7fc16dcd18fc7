/*
 * A flying enemy with one hit point that ignores gravity. All instances share one template tile,
 * loaded from XML on first use, and each instance clones it. Its movement and shooting come from a
 * CypherAI created in the constructor. Destroy starts a death fall that HandleDeath drives each
 * frame: the sprite is flipped upside down, drops faster and faster, and trails a dimmed fire
 * effect through a single Hexplosion. Update applies a timed horizontal push-back before the base
 * update runs. FreeStatics clears the shared template, so the next LoadTile imports it again.
 */
#region Using Statements

using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Invasion
{
    public class Cypher : BipedalEnemy
    {

        #region Declarations

        #region timing

        /// <summary>
        /// Time accumulated since death; Destroy resets it and HandleDeath advances it by
        /// timeDelta.
        /// </summary>
        protected float counter;

        #endregion

        #region statics

        /// <summary>
        /// Template tile shared by every Cypher; null until the first LoadTile and again after
        /// FreeStatics.
        /// </summary>
        protected static Tile baseTile;

        #endregion

        #region flags

        /// <summary>
        /// While true, Update pushes the enemy sideways until pushBackCounter passes 20.
        /// </summary>
        protected bool pushedBack;

        #endregion

        #region spazz

        protected float pushBackCounter;

        protected float pushBackSpeed;

        /// <summary>
        /// Counts up to the random initSoundTime set in the constructor, and then sets
        /// initiatedSound once.
        /// </summary>
        protected float initSoundCounter;

        protected float initSoundTime;

        protected bool initiatedSound;

        #endregion

        /// <summary>
        /// Downward speed while dying; Destroy sets it to 0.25 and HandleDeath raises it every
        /// frame.
        /// </summary>
        protected float fallSpeed;

        protected override float iceResistance
        {
            get
            {
                // Zero resistance to ice for this enemy.
                return 0;
            }
        }

        #region collision/effects

        /// <summary>
        /// Collision box used by IsColliding in place of the body mask. It is the mask's width and
        /// 54 high, and it is moved to the mask's position on each check.
        /// </summary>
        protected RectangleF hitMask;

        protected Hexplosion[] hexplosions;

        protected FireParticleSystem fire;

        #endregion

        #endregion

        #region Initialization

        public Cypher(ObjectLayer objectLayer, int maximumHealth, 
            int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // Health is forced to 1 whatever maximumHealth is passed in, so a single hit destroys
            // it.
            health = maxHealth = 1;

            // LoadTile builds tile and bodyMask, so it must run before the AI is created and
            // before bodyMask's terrain object is switched off below.
            LoadTile();

            ai = new CypherAI(this, "");

            ignoreGravity = true;

            fadeSpeed = 4;

            bodyMask.TerrainObject.IsActive = false;

            initiatedSound = false;

            pushedBack = false;
            pushBackCounter = 0;
            initSoundCounter = 0;
            // Random delay drawn from Gus.NextInt(0, 200), so instances do not all reach the sound
            // point together.
            initSoundTime = Gus.NextInt(0, 200);


            #region create your fire particle system

            fire = new FireParticleSystem(SceneManager, Vector3.Zero,
                camera, 2, "Train_FlameDeath");
            // Emission stays off until something else starts it; the constructor only sets the
            // system up.
            fire.AutoAdding = false;
            fire.Settings.MaxColor = new Color(64, 64, 64, 64);
            fire.Settings.MinColor = new Color(16, 16, 16, 16);
            // Quarters the default particle duration by integer tick division, so the particles
            // are short-lived.
            fire.Settings.Duration = new TimeSpan(fire.Settings.Duration.Ticks / 4);
            fire.Settings.ParticlesPerFrame = 1;
            SceneManager.AddLayer(fire);

            hexplosions = new Hexplosion[1];
            float timeOff = 50;
            for (int i = 0; i < 1; i++)
            {
                // Each Hexplosion is offset in time by timeOff * i. With one entry (i = 0) the
                // offset is 0.
                hexplosions[i] = new Hexplosion(fire, this,
                    new Vector2(8, 8), timeOff * i);
                hexplosions[i].PlaceDev = new Vector2(0, 40);
            }

            #endregion




            hitMask = new RectangleF(0, 0, rectMask.Dimensions.X, 54);
        }

        /// <summary>
        /// Empty override, so whatever the base class does here is not done for this enemy.
        /// </summary>
        protected override void DamageBlood()
        {
            
        }

        /// <summary>
        /// Imports the shared template only when baseTile is null, then gives this instance its own
        /// masks and a tile cloned from the template.
        /// </summary>
        public void LoadTile()
        {
            if (baseTile == null)
            {
                string path = StringHelper.Home + "Characters" + StringHelper.Backslash +
                    "Enemies" + StringHelper.Backslash + "cypher.xml";
                node = WimbledonGlobal.GetRootNode(path);

                baseTile = new Tile(charLayer);
                baseTile.Import(node);
                // Speeds up the current animation by scaling its frame lengths to a quarter.
                baseTile.CurrentAnimation.FrameLengthMultiplier(0.25f);
                // Animation 1 is made as the mirror of animation 0, which gives the two facings.
                FrameAnimation.SetMirrorAnimation(baseTile.Animations[1], baseTile.Animations[0]);

                baseTile.Animations[0].AddDeviation(new Vector2(-4, 0));


                // Every even-indexed animation is shifted 14 right. Animation 0 was already
                // shifted -4 above, so it ends up net +10 in x.
                for (int i = 0; i < baseTile.Animations.Count; i++)
                {
                    if ((i % 2) == 0)
                    {
                        baseTile.Animations[i].AddDeviation(new Vector2(14, 0));
                    }
                }
            }

            standardMaskInfo = new RectMaskInfo(new Vector2(14, 12), new Vector2(12, 12));
            crawlMaskInfo = new RectMaskInfo(new Vector2(40, 64), new Vector2(12, 24));


            bodyMask = new RectangularMask(this, standardMaskInfo.dev,
                standardMaskInfo.dimensions, 100);

            tile = new Tile(charLayer);
            // The per-instance tile copies the template's data, so each enemy can animate and flip
            // on its own.
            tile.CloneInfo(baseTile);


            tile.Origin = new Vector3(38, 36, 0);

            SetMaskCat();

            charLayer.AddTile(tile);
        }

        #endregion


        #region Memory management

        /// <summary>
        /// The fire layer and the AI are owned by this enemy and are released here after the base
        /// cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            SceneManager.RemoveAndDisposeLayer(fire);

            ai.Dispose();
        }

        /// <summary>
        /// frees the tile
        /// </summary>
        public static void FreeStatics()
        {
            // Only drops the reference; tiles already cloned from it keep their data.
            baseTile = null;
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Sets up the death fall: fallSpeed starts at 0.25, the AI effects are turned off,
        /// counters and push-back are reset, and a pickup is added.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            fallSpeed = 0.25f;
            ai.DisableEffects();
            counter = 0;
            pushedBack = false;

            AddPickup();

            if (FaceRight)
                tile.Roll = 360;
        }

        /// <summary>
        /// Does nothing until isDead. Each frame after that, fallSpeed grows by 0.05 per time unit;
        /// for example, after 10 units it is 0.25 + 0.5 = 0.75. PosY then moves down by timeDelta *
        /// fallSpeed, and the hexplosion advances.
        /// </summary>
        protected override void HandleDeath()
        {
            if (!isDead)
                return;

            counter += timeDelta;
            fallSpeed += timeDelta * 0.05f;

            base.HandleDeath();
            tile.Animate = false;

            tile.MirrorVertical = true;
            PosY += timeDelta * fallSpeed;

            Die(Vector2.Zero, Vector2.Zero);


            foreach (Hexplosion hex in hexplosions)
            {
                hex.Update(timeDelta);
            }


        }

        #endregion


        #region mask

        #region Methods

        public override bool IsColliding(RectangleF check)
        {
            // The hit box sits 10 above the rect mask, so hits register slightly higher than the
            // body.
            hitMask.X = rectMask.Pos.X;
            hitMask.Y = rectMask.Pos.Y - 10;

            return RectangleF.IsCollision(hitMask, check);
        }

        #endregion

        #endregion

        #region Update

        public override void Update()
        {
            #region initSound

            initSoundCounter += timeDelta;

            if (initSoundCounter > initSoundTime && !initiatedSound)
            {
                initiatedSound = true;
            }

            #endregion

            if (pushedBack)
            {
                pushBackCounter += timeDelta;

                // Horizontal shift is pushBackSpeed * timeDelta * 3. With pushBackSpeed 2 and
                // timeDelta 1, that is 6 per frame until pushBackCounter passes 20.
                PosX += pushBackSpeed * timeDelta * 3;

                if (pushBackCounter > 20)
                {

                    pushedBack = false;
                    pushBackCounter = 0;
                }
            }

            base.Update();
        }



        #endregion

    }
}
