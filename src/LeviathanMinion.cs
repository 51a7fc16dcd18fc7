/*
 * A homing energy cell that a Leviathan spawns and reuses. Activate places its particle effect and
 * turns emission on. In the first cycle Update only wobbles it; after that it travels toward a
 * point near the closest hero and re-aims roughly every 200 time units. A hero hit or eight
 * re-aims stop emission, and the minion reports inactive 100 time units later. Destroy makes it
 * inactive at once.
 */
#region Using Statements

using System;
using System.Xml.Linq;
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Invasion
{
    /// <summary>
    /// A LeviathanMinion class.
    /// </summary>
    public class LeviathanMinion
    {

        #region Declarations

        /// <summary>
        /// Number of re-aims before the minion stops emitting on its own.
        /// </summary>
        protected const int maxIterations = 8;

        #region Visual

        protected CustomParticleSystem effect;

        #endregion

        #region Relation

        protected Leviathan owner;

        #endregion

        #region Movement

        protected Vector2 direction;

        #endregion

        #region Helpers

        /// <summary>
        /// 8 by 8 collision square, kept centred on the effect's position in CheckCollision.
        /// </summary>
        RectangleF rect;

        #endregion

        #region Timing

        protected float counter;//("tracks the 2 seconds of all over the place before it commits")
        protected int iterations;//("How many times the enemy has done its 2 seconds of all over the place before it commits")

        #endregion

        #region Flags

        protected bool isActive;//("If the creature is actually still doing anything")
        public bool IsActive
        {
            get { return isActive; }
        }

        #endregion



        #endregion

        #region Initialization

        public LeviathanMinion(Leviathan leviathan)//("The enemy that created it")
        {
            owner = leviathan;

            XElement root;

            string path;

            path = StringHelper.Home + "Effects\\" + StringHelper.Backslash + "bluecell.xml";
            root = WimbledonGlobal.GetRootNode(path);
            effect = new CustomParticleSystem(owner.SceneManager, Vector3.Zero,
                owner.ObjectLayer.LayerCamera, 2, owner.Name + "minion");
            effect.Import(root);
            owner.SceneManager.AddLayer(effect);
            effect.AutoAdding = false;

            
            isActive = false;

            rect = new RectangleF(0, 0, 8, 8);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ignored while already active, so a live minion is never moved. Reuse is possible only
        /// once IsActive is false.
        /// </summary>
        public void Activate(Vector2 pos)
        {
            if (isActive)
                return;

            effect.Pos = pos;
            effect.AutoAdding = true;
            counter = 0;
            iterations = 0;
            isActive = true;

            SetDirection();
        }

        protected void SetDirection()
        {
            Vector2 grav;
            grav = Vector2.Zero;

            Hero hero = null;

            int spread;
            spread = 64;

            Vector2 dev;
            // The target is the minion's position shifted by up to 64 on each axis.
            // DistFromClosestHero then fills direction toward the closest hero through its ref
            // argument.
            dev = new Vector2(Gus.NextInt(-spread, spread), Gus.NextInt(-spread, spread));
            owner.ObjectLayer.DistFromClosestHero(effect.Pos + dev, ref direction, ref hero);

            direction.Normalize();
            // The length of 120 has no effect on speed, because Update normalizes direction again
            // before moving.
            direction *= 120;

            effect.Settings.Gravity = new Vector3(grav, 0);
            // A negative start lengthens the next cycle; the next re-aim comes after 150 to 250
            // time units rather than exactly 200.
            counter = Gus.NextInt(-50, 50);
        }

        public void Update()
        {
            // Once emission is off, the counter only keeps running until it passes 100 and
            // isActive clears.
            if (!effect.AutoAdding)
            {
                counter += owner.ObjectLayer.TimeDelta;
                if (counter > 100)
                {
                    isActive = false;
                }
                return;
            }

            float change;
            float range;
            change = 0.005f;
            range = 0.2f;

            // A small sinusoidal wobble of at most 0.2 per axis, driven by
            // TimeHelper.GetRandTicks.
            effect.Pos += new Vector2((float)Math.Sin(TimeHelper.GetRandTicks * change) * range,
                (float)Math.Cos(TimeHelper.GetRandTicks * change) * range);
            // No travel during the first cycle: the minion hovers until its first re-aim.
            if (iterations != 0)
            {
                float speed = owner.ObjectLayer.TimeDelta * 2;
                effect.Pos += Vector2.Normalize(direction) * speed;
            }

            counter += owner.ObjectLayer.TimeDelta;
            // No collision test runs on a frame where the minion re-aims.
            if (counter > 200)
            {
                SetDirection();
                iterations++;
                if (iterations >= maxIterations)
                {
                    Disable();
                }
            }
            else
            {
                CheckCollision();
            }
        }

        /// <summary>
        /// Stops emission but leaves isActive true, so Update runs the 100-unit countdown before
        /// the minion can be reused.
        /// </summary>
        protected void Disable()
        {
            effect.AutoAdding = false;
            counter = 0;
        }

        public void Destroy()
        {
            effect.AutoAdding = false;
            counter = 0;
            isActive = false;
        }

        protected void CheckCollision()
        {
            // let's just say its a square mask
            rect.X = effect.PosX - 4;
            rect.Y = effect.PosY - 4;
            Character collision;
            collision = owner.Terrain.IsCollidingWithHero(rect);

            float thisDamage = 5;

            bool isAlive = true;

            if (collision != null)
            {
                // block it
                bool blocked = ((BasicHero)collision).TryBlock(effect.Pos, thisDamage);

                if (!blocked)
                {
                    
                    isAlive = collision.TakeDamage(null, thisDamage, true);
                }

                // When TakeDamage returns false, neither the sound nor Disable runs, and the
                // minion keeps moving.
                if (isAlive)
                {
                    SoundEngine.PlaySound("firecollision");

                    Disable();
                }
            }
        }

        #endregion

    }
}
