/*
 * A flying boss made of two tween actors, a body and a set of wings that copy the torso limb's
 * transform every frame, plus a pool of four minions. Its health comes from the game difficulty.
 * It ignores gravity and does not flinch, and while its AI is in the statue state a hit wakes it
 * instead of hurting it. On death, HandleDeath drifts it along random directions away from the
 * hero, plays explosions and calls Die every frame. Die fades every limb first to black and then
 * to transparent while throwing fire particles, and once fully faded the boss changes the stage to
 * "Mountain".
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Wimbledon;

namespace Invasion
{
    public class Leviathan : SegmentedEnemy
    {
        public const float deathCounterLimit = 200f;

        protected float deathCounter;

        protected FireParticleSystem fire;
        protected TweenActor wings;
        protected Limb torso;
        protected LeviathanMinion[] minions;

        protected Vector2 nextTarget;
        protected float counter;

        public const int anim_Wait = 0;
        public const int anim_ThunderCall = 1;

        public const int anim_Strike = 2;
        public const int anim_SummonMinions = 3;

        public const int anim_Charge = 4;

        protected override float iceResistance
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// True if any of the four minions is active.
        /// </summary>
        public bool ActiveMinions
        {
            get
            {
                for (int i = 0; i < minions.Length; i++)
                {
                    if (minions[i].IsActive == true)
                        return true;
                }

                return false;
            }
        }

        public TweenActor Wings
        {
            get
            {
                return wings;
            }
        }



        protected float collStrength = 5f;

        public Leviathan(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            LoadActor();

            // Normal gives 80 health, Hard gives 100 (80 * 1.25) and Easy gives 50; the
            // maximumHealth passed to the base constructor is replaced.
            float healthToSet = 80;

            if (Parasitus.GameDifficulty == Difficulty.Hard)
                healthToSet = (80 * 1.25f);

            if (Parasitus.GameDifficulty == Difficulty.Easy)
                healthToSet = 50;

            health = maxHealth = healthToSet;

            SetVariables();
            IgnoreGravity = true;

            isUnflinching = true;
            useFire = true;
            // The death fire is added as a scene layer, and Dispose removes it; its duration is
            // cut to a third using integer tick division.
            fire = new FireParticleSystem(this.SceneManager, Vector3.Zero, camera, 1, "DeathFire");
            fire.Settings.Duration = new TimeSpan(fire.Settings.Duration.Ticks / 3);
            fire.AutoAdding = false;
            this.SceneManager.AddLayer(fire);
            SetBossAnxietyBGM();
        }

        /// <summary>
        /// Overridden with an empty body, so ThrowBack has no effect on the boss.
        /// </summary>
        public override void ThrowBack()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            this.SceneManager.RemoveAndDisposeLayer(fire);
            ai.Dispose();
        }

        /// <summary>
        /// Starts from dirFromHero, adds a random jitter of up to 80 on each axis, and normalises
        /// the result so that only its direction sets the drift. Resetting counter times the next
        /// change of direction.
        /// </summary>
        protected void FindNextTarget()
        {
            nextTarget = dirFromHero;
            int iModifier = 80;
            nextTarget += new Vector2(Gus.NextInt(-iModifier, iModifier), Gus.NextInt(-iModifier, iModifier));
            nextTarget.Normalize();

            counter = 0;
        }

        protected override void CompletelyFaded()
        {
            GameScreen.ChangeStage("Mountain");

            base.CompletelyFaded();
        }

        /// <summary>
        /// Runs every frame once the boss is dead. It moves 3 * timeDelta along nextTarget, adds a
        /// small circular wobble of radius 0.3, and then calls Die to carry on the fade.
        /// </summary>
        protected override void HandleDeath()
        {
            if (!isDead)
                return;

            float fMultip = timeDelta * 3;

            Pos += fMultip * nextTarget;

            float fSpeed = 0.01f;
            float fRadius = 0.3f;

            Pos += new Vector2((float)Math.Sin((TimeHelper.GetRandTicks * fSpeed)) * fRadius, (float)Math.Cos((TimeHelper.GetRandTicks * fSpeed)) * fRadius);

            counter += timeDelta;
            int iNum = (int)counter;
            // An explosion plays whenever the whole part of counter is a multiple of 10, as for
            // counter 10.4, and it can repeat over several frames inside one such unit.
            iNum = iNum % 10;

            if (iNum == 0)
                SoundEngine.PlaySound("GrenadeLauncherExplosion");

            // Past 50 a new direction is picked, which also resets counter to 0.
            if (counter > 50)
                FindNextTarget();

            // The 32 by 40 argument is the random spread that DeathFade uses to place fire
            // particles around the centre.
            this.Die(new Vector2(CentrePos.X, rectMask.BottomLeftPos.Y), new Vector2(32, 40));


        }

        public override void Destroy()
        {
            base.Destroy();

            SoundEngine.PauseBGM();
        }

        /// <summary>
        /// On its first call this clears the states, removes the body from terrain collision and
        /// starts the black-tint phase; later calls find no states and skip that. fade then drops
        /// by 1.5 * timeDelta, floored at 0, across all body and wing limbs.
        /// </summary>
        public override void Die(Vector2 dev, Vector2 rand)
        {
            if (states.Count > 0)
            {
                states.Clear();
                terrain.RemoveCollisionObject(BodyMask.TerrainObject);
                hasFaded = false;
            }

            fade -= 1.5f * timeDelta;

            if (fade < 0f)
                fade = 0f;

            foreach (Limb limb in actor.Limbs)
                DeathFade(limb, rand);

            foreach (Limb limb in wings.Limbs)
                DeathFade(limb, rand);
        }

        protected override void SetDeathAnimation()
        {
            base.SetDeathAnimation();
            actor.TimeMultiplier = 5f;
            wings.TimeMultiplier = 5f;
            FindNextTarget();

            foreach (LeviathanMinion lMinion in minions)
                lMinion.Destroy();
        }

        /// <summary>
        /// Works in two phases. First the tint goes grey at level fade until fade is within 2.5 of
        /// zero, for example 2.0; then the limb turns black, fade resets to 255 and hasFaded is
        /// set. Second, the black alpha falls with fade, and at 0 CompletelyFaded runs.
        /// </summary>
        protected override void DeathFade(Tile tile, Vector2 rand)
        {
            Vector2 randPos = new Vector2(Gus.NextInt((int)-rand.X, (int)rand.X), Gus.NextInt((int)-rand.Y, (int)rand.Y));

            byte colRGB = (byte)fade;

            if (hasFaded)
            {
                tile.SetVertColour(-1, new Color((byte)0, (byte)0, (byte)0, colRGB));
                // This runs per limb, so only the first limb to reach zero alpha calls
                // CompletelyFaded.
                if (colRGB == 0 && !completelyFaded)
                    CompletelyFaded();
            }
            else
            {
                tile.SetVertColour(-1, new Color(colRGB, colRGB, colRGB));

                if (fade - 2.5f <= 0f)
                {
                    tile.SetVertColour(-1, Color.Black);
                    fade = 255f;
                    hasFaded = true;
                }
            }

            int iModifier = 32;
            // Each fire particle gets a random direction made of multiples of 32 on both axes,
            // starting from a random point within the spread around the centre.
            Vector3 vDir = new Vector3(Gus.NextInt(-4,5) * iModifier, Gus.NextInt(-4, 5) * iModifier, 0);

            if (useFire)
                fire.AddParticle(new Vector3(this.CentrePos + randPos, 0), vDir);
        }

        /// <summary>
        /// Loads the wings and then the body from XML and loops animation 0 on both. Builds the
        /// body mask, AI and torso lookup, and creates the four minions once so that
        /// ActivateMinions can reuse them.
        /// </summary>
        protected void LoadActor()
        {
            wings = new TweenActor(this.SceneManager, Vector3.Zero, camera, (int)EntityType.Decor, "Leviathan_Wings");
            string path = StringHelper.Home + @"Characters\\Enemies\\LeviathanWings.xml";
            node = WimbledonGlobal.GetRootNode(path);
            wings.Import(node);
            wings.TimeMultiplier = 3;
            wings.Anims[anim_Wait].Loop = true;

            actor = new TweenActor(this.SceneManager, Vector3.Zero, camera, (int)EntityType.Character, "Leviathan");
            path = StringHelper.Home + @"Characters\\Enemies\\Leviathan.xml";
            node = WimbledonGlobal.GetRootNode(path);
            actor.Import(node);
            actor.TimeMultiplier = 3;
            actor.Anims[anim_Wait].Loop = true;
            actor.FaceLeftDev = new Vector3(24, 0, 0);
            actor.FaceRight = false;

            bodyMask = new RectangularMask(this, new Vector2(152, 88), new Vector2(24, 64), 100);

            // The body's terrain object ignores gravity, is given a mass of 10000 and ignores
            // non-solid terrain. It also starts inactive.
            BodyMask.TerrainObject.IgnoreGravity = true;

            BodyMask.TerrainObject.Mass = 10000;

            ai = new LeviathanAI(this);

            torso = actor.FindLimb("torso");

            this.SceneManager.AddLayer(wings);
            this.SceneManager.AddLayer(actor);

            IgnoreGravity = true;

            bodyMask.TerrainObject.IgnoreNotSolid = true;

            bodyMask.TerrainObject.IsActive = false;

            minions = new LeviathanMinion[4];
            for (int i = 0; i < minions.Length; i++)
                minions[i] = new LeviathanMinion(this);
        }


        /// <summary>
        /// Ends the damage state and sets the mask to ignore gravity again, so the boss keeps
        /// floating after a hit.
        /// </summary>
        protected override void RecoverFromDamage()
        {
            takingDamage = false;
            MaskIgnoreGravity = true;
        }

        /// <summary>
        /// Minions update first, then the boss itself; after base.Update the wings are forced to
        /// face right and are given the torso's world matrix, so they follow the body.
        /// </summary>
        public override void Update()
        {
            for (int i = 0; i < minions.Length; i++)
                minions[i].Update();

            base.Update();
            wings.FaceRight = true;

            wings.Transform = torso.World;
        }

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            // While the boss is a statue a hit wakes it instead of causing damage.
            if (ai.State == LeviathanAI.LeviathanAIStates.Statue)
            {
                ((LeviathanAI)ai).Awake();
                // Returns false so that the hit is reported as doing no damage.
                return false;
            }

            return base.TakeDamage(giver, damage, stun);
        }

        /// <summary>
        /// Calls Activate on all four minions at points taken from the camera: 48 below the
        /// top-left corner, 48 below the top edge and 32 in from the right, 24 above the
        /// bottom-right corner, and 24 above the bottom edge at the left.
        /// </summary>
        public void ActivateMinions()
        {
            minions[0].Activate(new Vector2(camera.TopLeftTarget.X, camera.TopLeftTarget.Y + 48));
            minions[1].Activate(new Vector2(camera.TopLeftTarget.X + camera.PersWidth - 32, camera.TopLeftTarget.Y + 48));
            minions[2].Activate(new Vector2(camera.BottomRightTarget.X, camera.BottomRightTarget.Y - 24));
            minions[3].Activate(new Vector2(camera.TopLeftTarget.X, camera.BottomRightTarget.Y - 24));
        }
    }
}
