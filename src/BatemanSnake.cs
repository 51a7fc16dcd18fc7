/*
 * Runs a boss enemy whose body is an imported tween actor and whose behaviour comes from a
 * BatemanSnakeAI created in LoadActor. The actor starts hidden, and the AI gets no updates until
 * Activate sets the flag and asks the AI for its entry attack. Each Update picks an animation
 * speed from the death sequence or the health level, runs the base update, then centres a 40x40
 * head rectangle on limb 7. That rectangle is the only area IsColliding tests. Destroy hands death
 * to the AI's play-dead sequence instead of calling the base Destroy, and TakeDamage refuses hits
 * while that sequence or a neck whack runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Wimbledon;
using Wimbledon.Pathfinding;
using Wimbledon.TwoD;
using Wimbledon.TwoD.Menus;

namespace Invasion
{
    public class BatemanSnake : SegmentedEnemy
    {
        /// <summary>
        /// Indices into the actor's imported animation list, used with SetAnimation, IsAnim and
        /// actor.Anims.
        /// </summary>
        public const int neckanim_Scan = 0;
        public const int neckanim_PrepareBite = 1;
        public const int neckanim_NeckWhack = 2;
        public const int neckanim_Sweep = 3;
        public const int neckanim_Spitfire = 4;
        public const int neckanim_Transition = 5;
        public const int neckanim_ShootGround = 6;
        public const int neckAnim_PlayDead = 7;

        protected RectangleF headMask;
        protected bool activated;
        /// <summary>
        /// Stage of the end sequence: it stays 0 until HandlePlayDead sets it to 1 when the death
        /// animation pauses. Update and HandlePlayDead both react to the values 1 and 2.
        /// </summary>
        public int PreparingForMeal;        

        public void Activate()
        {
            // This flag gates CanUpdateAI, and SetEntry starts the first neck whack with
            // doingEntry set.
            activated = true;
            (ai as BatemanSnakeAI).SetEntry();
        }

        public bool Activated
        {
            get
            {
                return activated;
            }
        }

        public override bool FaceRight
        {
            get
            {
                // Paired with SetFaceRight, which also passes the inverted value on to the base.
                return !actor.FaceRight;
            }
        }

        public float PanicHealth
        {
            get
            {
                // With the 90 health set in the constructor, the panic threshold is 30.
                return maxHealth / 3;
            }
        }

        protected override float iceResistance
        {
	        get
	        {
		        return 0;
	        }
        }

        public override void SetFaceRight(bool value)
        {
            base.SetFaceRight(!value);
        }

        public override bool CanUpdateAI()
        {
            // Until Activate runs, the AI is not updated, whatever the base rules say.
            if (!activated)
            {
                return false;
            }
            return base.CanUpdateAI();
        }

        public BatemanSnake(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {            
            // Health is forced to 90 whatever maximumHealth was passed to the base.
            isUnflinching = true;
            headMask = new RectangleF(0, 0, 40, 40);
            health = maxHealth = 90;
            LoadActor();
            // The entry neck whack makes the actor visible once its wind-up pause ends.
            actor.Visible = false;
        }

        public override void Dispose()
        {
            // The AI is disposed first because it owns the crates, particle systems and
            // projectile.
            ai.Dispose();
            base.Dispose();
        }

        public override void Destroy()
        {
            // Once dead, further calls are ignored; otherwise the AI starts its play-dead sequence
            // and the background music pauses.
            if (isDead)
            {
                return;
            }            
            (ai as BatemanSnakeAI).SetPlayDead();
            SoundEngine.PauseBGM();
        }

        protected void LoadActor()
        {
            actor = new TweenActor(SceneManager, Vector3.Zero, camera, 1, "BatemanHead");
            string fileName = StringHelper.Home + @"Characters\\Enemies\\Batemanhead.xml";
	        node = WimbledonGlobal.GetRootNode( fileName );
            actor.Import(node);
            // Scan must not loop because HandleWait counts Finished events.
            actor.TimeMultiplier = 2;
            actor.Anims[neckanim_Scan].Loop = false;
            actor.Anims[neckanim_NeckWhack].TimeMultiplier = 1.5f;
            actor.FaceLeftDev = new Vector3(128, 0, 0);
            SetFaceRight(true);
            // The body mask never takes part in terrain: gravity is off on both the terrain object
            // and the enemy, and the object is inactive and very heavy.
            bodyMask = new RectangularMask(this, new Vector2(0, 0), new Vector2(32, 32), 100);
            base.BodyMask.TerrainObject.IgnoreGravity = true;
            ignoreGravity = true;
            bodyMask.TerrainObject.IsActive = false;
            base.BodyMask.TerrainObject.Mass = 10000f;
            // Built after the actor is imported; its constructor creates crates, particles and the
            // projectile tied to this enemy.
            ai = new BatemanSnakeAI(this);
            SceneManager.AddLayer(actor);
        }

        public override bool IsColliding(RectangleF check)
        {
            // Only the head rectangle counts for hits against this enemy, not the body mask.
            return RectangleF.IsCollision(check, headMask);
        }

        /// <summary>
        /// Left empty so the base contact check does not run; hero damage comes from the AI's neck
        /// rectangles and the crates.
        /// </summary>
        protected override void CheckHeroCollision()
        {
            
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // A ceiling whack also runs in the NeckWhack state, so it is covered as well.
            if (ai.State == BatemanSnakeAI.BatemanSnakeStates.PlayDead || 
                ai.State == BatemanSnakeAI.BatemanSnakeStates.NeckWhack)
            {
                return false;
            }
            return base.TakeDamage(giver, damage, stun);
        }

        public override void Update()
        {
            // With PreparingForMeal at 1 the speed is 2.5, and at 2 it is 3. At 0 the death
            // animation keeps the last multiplier set.
            if (IsAnim(neckAnim_PlayDead))
            {
                if (PreparingForMeal == 1)
                {
                    actor.TimeMultiplier = 2.5f;
                }
                if (PreparingForMeal == 2)
                {
                    actor.TimeMultiplier = 3f;
                }
            }
            else if (health < PanicHealth)
            {
                actor.TimeMultiplier = 2.75f;
            }
            else
            {
                actor.TimeMultiplier = 2f;
            }
            base.Update();
            // Set after base.Update so limb positions are current; a limb 7 centre at (200,100)
            // gives the mask a corner at (180,80).
            headMask.X = actor.Limbs[7].Centre.X - headMask.Width / 2;
            headMask.Y = actor.Limbs[7].Centre.Y - headMask.Height / 2;
        }       
    }
}
