/*
 * AI for the Cypher, built as a state machine with Patrol and Swoop states; Update dispatches to
 * one handler per frame. In Swoop the enemy flies sideways toward the hero's side and stays idle
 * until it first comes on screen. When it leaves the camera horizontally it is moved to the top of
 * the view at a chosen height and aimed again. It fires a bullet every 100 time units and deals
 * contact damage to heroes. The bullet pool it owns is advanced in IndependentUpdate and released
 * in Dispose.
 */
#region Using Statements

using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Invasion
{
    public class CypherAI : EnemyAI
    {

        #region states

        public class CypherAIStates : IAIStates
        {
            public const int Patrol = 0;
            public const int Swoop = 1;
            public CypherAIStates()
            {
            }
        }

        #endregion

        #region variables

        /// <summary>
        /// Shot timer in Swoop and animation timer in Patrol. It starts random so that enemies
        /// spawned together do not fire in sync.
        /// </summary>
        protected float counter;

        protected float iterations;

        protected float hoverSpeed;

        protected Vector2 direction;

        protected Vector2 origPos;

        protected bool hasSetPos;

        /// <summary>
        /// False until the enemy first appears inside the camera's horizontal range. Before then,
        /// HandleSwoop returns early.
        /// </summary>
        protected bool awakened;

        /// <summary>
        /// Throttles the "Droid" sound: while true, shots play no sound, and it clears once
        /// soundCounter passes 20.
        /// </summary>
        private bool playingSound;

        private float soundCounter;

        #endregion

        protected RectangleF checkRect;

        protected Bullets bullets;

        #region Initialization

        public CypherAI(BipedalEnemy ownerCharacter, string variablePath)
            : base(ownerCharacter, variablePath)
        {

            // Starts in Swoop, not Patrol.
            state = CypherAIStates.Swoop;
            counter = Gus.NextInt(0, 40);
            hasSetPos = false;
            // A value near 1 in steps of 0.04; for example, a draw of -9 gives 0.64 and 9 gives
            // 1.36.
            hoverSpeed = 1 + Gus.NextInt(-9, 10) * 0.04f;

            // Four wider than the tile; HandleSwoop moves it two to the left of the body mask's x
            // each frame.
            checkRect = new RectangleF(0, 0, tile.Dimensions.X + 4, tile.Dimensions.Y);

            bullets = new Bullets(ownerCharacter, 3, "Effects\\" + StringHelper.Backslash +
                 "enemybulletsmall.xml", 1, false, 3);
            bullets.MuzzleEnabled = false;
        }

        #endregion


        #region Main methods

        #region Memory management

        public override void SetActive()
        {
            SetSwoop();
        }

        public override void Dispose()
        {
            bullets.Dispose();
                base.Dispose();
        }

        public override void DisableEffects()
        {
            base.DisableEffects();
        }

        #endregion

        #region variables


        #region method

        public override void ResetAI()
        {
            // Random animation start so that several Cyphers do not animate in lockstep.
            tile.CurrentAnimation.AnimCounter = Gus.NextInt(0, 50);
        }


        public override void SetVariables()
        {

        }

        public override void IndependentUpdate()
        {
            bullets.Update();
            base.IndependentUpdate();
        }

        #endregion

        #endregion

        #region Update

        public override void Update()
        {
            switch (state)
            {
                case (CypherAIStates.Patrol):
                    HandlePatrol();
                    break;
                case (CypherAIStates.Swoop):
                    HandleSwoop();
                    break;

                default:
                    break;
            }
        }


        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Aborts while the heroes are dead, which leaves the state and direction unchanged.
        /// Otherwise direction is a unit step of +1 or -1 in x, taken from the sign of
        /// dirFromHero.X, and the shot timer restarts at a random 0 to 19.
        /// </summary>
        protected void SetSwoop()
        {
            if (objectLayer.HerosDead)
            {
                return;
            }

            state = CypherAIStates.Swoop;

            direction = new Vector2(dirFromHero.X > 0 ? 1 : -1, 0);
            direction.Normalize();

            tile.SetAnimation(dirFromHero.X > 0 ? 1 : 0);


            counter = Gus.NextInt(0, 20);
        }

        /// <summary>
        /// Moves one unit per time unit in the facing direction, switches animation every 50 units,
        /// and changes to Swoop once dirFromHero.X drops below 192, negative values included.
        /// </summary>
        protected void HandlePatrol()
        {
            if (!hasSetPos)
            {
                origPos = Pos;
            }

            float resultDistance = timeDelta;

            if (!FaceRight)
            {
                resultDistance *= -1;
            }

            PosX += resultDistance;

            counter += timeDelta;

            if (counter > 50)
            {
                counter = 0;

                tile.SetAnimation(FaceRight ? 0 : 1);
            }

            if (dirFromHero.X < 192)
            {
                SetSwoop();
            }
        }

        /// <summary>
        /// Aims at the closest hero's centre plus a random offset of up to 5 steps of 32 on each
        /// axis; for example, a draw of (2, -3) aims 64 right and 96 up of the hero. The result is
        /// normalized to unit length.
        /// </summary>
        protected void FindDirection()
        {
            Vector2 targetPos =
                ClosestHero().CentrePos;

            int spread = 5;
            float mult = 32;
            Vector2 deviation = new Vector2(Gus.NextInt(-spread, spread + 1),
                Gus.NextInt(-spread, spread + 1)) * mult;

            targetPos += deviation;

            direction = targetPos - character.CentrePos;

            direction.Normalize();

            tile.SetAnimation(dirFromHero.X > 0 ? 1 : 0);
        }

        /// <summary>
        /// Moves along direction at three units per time unit, and handles going off screen,
        /// shooting on the timer and contact damage.
        /// </summary>
        protected void HandleSwoop()
        {
            float resultDistance = timeDelta * 3;

            checkRect.X = Pos.X - character.BodyMask.Deviation.X;
            checkRect.X -= 2;
            checkRect.Y = Pos.Y;


            // Off screen means past the right edge of the camera, or more than 64 left of its left
            // edge.
            bool outDist = (PosX > camera.BottomRightPos.X
                || PosX + 64 < camera.TopLeftPos.X);


            #region sound

            if (playingSound)
            {
                soundCounter += timeDelta;

                if (soundCounter > 20)
                {
                    soundCounter = 0;
                    playingSound = false;
                }
            }
            #endregion

            if (!awakened)
            {
                if (outDist)
                {
                    return;
                }
                else
                {
                    awakened = true;
                    direction = new Vector2(dirFromHero.X > 0 ? 1 : -1, 0);
                }
            }

            // Movement and the shot timer stop only when the enemy is off screen and the heroes
            // are dead at the same time.
            if (!outDist || !objectLayer.HerosDead)
            {
                counter += timeDelta;


                Pos += direction * resultDistance;
            }
            int iter;
            if (outDist)
            {
                PosY = camera.TopLeftPos.Y;
                // Picks a height below the camera top: draws 1 to 4 give 20 to 80, and a draw of 5
                // is remapped to 9, giving 180.
                iter = Gus.NextInt(1, 6);
                if (iter == 5)
                {
                    iter = 9;
                }
                PosY += (iter) * 20;
                SetSwoop();
            }

            if (counter > 100)
            {
                Vector2 look =
                    dirFromHero;
                look.Normalize();

                // The shot starts one frame's travel ahead in x and 4 below the centre, and flies
                // toward the hero.
                Vector2 offset = new Vector2(resultDistance * direction.X,
                    4);

                bullets.Launch(character.CentrePos + offset, look);
                counter = 0;

                if (!playingSound)
                {
                    playingSound = true;
                    SoundEngine.PlaySound("Droid");
                }
            }

            TerrainObject collide =
    objectLayer.Terrain.IsCollidingWithHero(
    character.Rect);
            if (collide != null)
            {
                // Contact with a hero's terrain object is checked every Swoop frame and deals 3
                // damage through CheckAttack.
                int Damage = 3;
                character.CheckAttack(collide, Damage);
            }
        }

        #endregion

    }
}
