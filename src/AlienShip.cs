/*
 * Runs a boss enemy built from an animated actor whose limbs carry separately breakable segments:
 * three rocket launchers, an orb and two engines, each with a collision rectangle registered with
 * the terrain. Two turrets are added as characters of their own. The ship ignores gravity and
 * refuses damage. Its AlienShipAI drives the fight and calls Destroy once an engine segment
 * breaks. Update keeps every segment rectangle and the engine flames pinned to the animated limbs
 * each frame. After Destroy, HandleDeath makes the ship fall with growing speed, fade and run its
 * fire explosions, and once the death conversation expires it switches the map and only then lets
 * the fade-out finish.
 */
using System;
using Wimbledon;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class AlienShip : SegmentedEnemy
    {        
        /// <summary>
        /// Time accumulated since death: Destroy zeroes it and HandleDeath adds timeDelta every
        /// frame after that.
        /// </summary>
        protected float counter;

        // How fast the ship falls down when it's dead.
        protected float fallSpeed;

        // The death animation gives a duration per hexplosion.
        // This stores that information.
        protected Hexplosion[] hexplosions;

        // The explosions are fire explosions.
        protected FireParticleSystem fire;

        // The engines have flames particles underneath them.
        protected ParticleGroup engineFlames;

        // The ship segments needed for collision.
        protected ShipSegmentMask[] rocketMask;
        protected ShipSegmentMask[] engineMask;
        private ShipSegmentMask orbMask;

        /// <summary>
        /// Box tested by IsColliding. Its width is copied from rectMask at construction and its
        /// height is 54, and each check moves it to 10 units above rectMask.
        /// </summary>
        protected RectangleF hitMask;

        /// <summary>
        /// AlienShipAI reads these to see which segments are destroyed, which decides its stage
        /// changes, and to place its jet masks on the engine limbs.
        /// </summary>
        public ShipSegmentMask OrbMask { get { return orbMask; } }
        public ShipSegmentMask[] RocketMask { get { return rocketMask; } }
        public ShipSegmentMask[] EngineMask { get { return engineMask; } }

        /// <summary>
        /// AlienShipAI switches single flame emitters on and off through this group during the jet
        /// stage, using indices 0 to 3.
        /// </summary>
        public ParticleGroup EngineFlames { get { return engineFlames; } }

        // Boss can never be frozen.
        protected override float iceResistance { get { return 0; } }

        // Should the ship destroy itself, we need to trigger a map change.
        protected bool triggeredChangeMap;

        public AlienShip(ObjectLayer objectLayer, int maximumHealth, int enemyLevel)
            : base(objectLayer, maximumHealth, enemyLevel)
        {
            // The maximumHealth argument is overridden. Health stays at 1 and TakeDamage always
            // returns false, so the ship only dies when its AI calls Destroy.
            health = maxHealth = 1;
            // LoadTile must run before the masks below, because it creates the actor and bodyMask
            // that the following lines use.
            LoadTile();
            // AlienShipAI's constructor starts the sound cues and the opening conversation at
            // once.
            ai = new AlienShipAI(this, "");
            ignoreGravity = true;

            fadeSpeed = 4f;

            bodyMask.TerrainObject.IsActive = false;

            fire = new FireParticleSystem(SceneManager, Vector3.Zero, camera, 2, "Train_FlameDeath");
            fire.AutoAdding = false;
            // Halves the fire particle duration, so each explosion burst dies out in half the time
            // the loaded settings give.
            fire.Settings.Duration = new TimeSpan(fire.Settings.Duration.Ticks / 2);

            SceneManager.AddLayer(fire);

            // Eight explosions share the fire system, with rotation values 0, 30, … 210.
            // HandleDeath advances them at five times the frame delta.
            hexplosions = new Hexplosion[8];
            float rotation = 30;
            for (int i = 0; i < hexplosions.Length; i++)
            {
                hexplosions[i] = new Hexplosion(fire, this, new Vector2(220, 200),
                    rotation * i);
                hexplosions[i].PlaceDev = new Vector2(0, 64);
            }

            hitMask = new RectangleF(0, 0, rectMask.Dimensions.X, 54);

            // Each segment mask wraps a named actor limb, and its rectangle joins the terrain's
            // collision objects. Update moves it onto that limb every frame.
            rocketMask = new ShipSegmentMask[3];
            for (int i = 0; i < 3; i++)
            {
                rocketMask[i] = new ShipSegmentMask(this, actor.FindLimb("Launcher" + (i+1)), 40, 
                    new Vector2(16, 20));
                objectLayer.Terrain.AddCollisionObject(rocketMask[i].Rect);
            }

            orbMask = new ShipSegmentMask(this, actor.FindLimb("Orb"), 100,
                    new Vector2(16, 16));
            objectLayer.Terrain.AddCollisionObject(orbMask.Rect);

            engineMask = new ShipSegmentMask[2];
            for (int i = 0; i < 2; i++)
            {
                engineMask[i] = new ShipSegmentMask(this, actor.FindLimb("Engine" + (i+1)), 120,
                    new Vector2(48, 48));
                objectLayer.Terrain.AddCollisionObject(engineMask[i].Rect);
            }
        }

        // Opt out of blood when damaged.
        protected override void DamageBlood() { }

        /// <summary>
        /// Builds the actor from alienship.xml and a 600x300 body mask whose terrain object is
        /// inactive and ignores gravity, climbability and solidity. It also loads the engine flame
        /// group and adds two turrets, each given healthAmount 180, on the Turret1 and Turret2
        /// limbs.
        /// </summary>
        public void LoadTile()
        {
            actor = new TweenActor(SceneManager, Vector3.Zero, camera, 1, "AlienShip");
            string filePath = StringHelper.Home + "Characters\\\\Enemies\\\\alienship.xml";
            node = WimbledonGlobal.GetRootNode(filePath);
            actor.Import(node);
            actor.TimeMultiplier = 2;
            actor.FaceRight = true;
            actor.Anims[0].Loop = true;
            bodyMask = new RectangularMask(this, Vector2.Zero, new Vector2(600, 300), 100);
            bodyMask.TerrainObject.IsActive = false;
            BodyMask.TerrainObject.IgnoreGravity = true;
            bodyMask.TerrainObject.IgnoreNotClimbable = true;
            bodyMask.TerrainObject.IgnoreNotSolid = true;
            BodyMask.TerrainObject.Mass = 10000;

            filePath = StringHelper.Home + "Effects\\\\alienshipflames.xml";
            node = WimbledonGlobal.GetRootNode(filePath);

            engineFlames = new ParticleGroup(ObjectLayer);
            engineFlames.Import(node);
            engineFlames.AddToScene();

            int healthAmount = 180;

            ObjectLayer.AddCharacter(new Turret(actor.FindLimb("Turret1"), 
                ObjectLayer, healthAmount, 1));
            ObjectLayer.AddCharacter(new Turret(actor.FindLimb("Turret2"),
                ObjectLayer, healthAmount, 1));

            SceneManager.AddLayer(actor);
        }

        /// <summary>
        /// Releases what the constructor and LoadTile created beyond the base: the fire layer, the
        /// flame group, all six segment masks and the AI.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            SceneManager.RemoveAndDisposeLayer(fire);
            engineFlames.Dispose();
            for (int i = 0; i < engineMask.Length; i++)
            {
                engineMask[i].Dispose();
            }
            for (int i = 0; i < rocketMask.Length; i++)
            {
                rocketMask[i].Dispose();
            }
            orbMask.Dispose();
            ai.Dispose();
        }

        public static void FreeStatics()
        {

        }

        // Collision is dependant on the limbs
        protected override void CheckHeroCollision() { }

        /// <summary>
        /// Called by AlienShipAI when an engine breaks. Starts conversation 30, pauses the music,
        /// stops the engine flames spawning and drops a pickup. It also resets fallSpeed and
        /// counter for HandleDeath.
        /// </summary>
        public override void Destroy()
        {
            Conversation.StartConversation(30, true);
            SoundEngine.PauseBGM();
            base.Destroy();
            fallSpeed = 0.25f;
            ai.DisableEffects();
            engineFlames.AllAutoAdding = false;
            health = 0;
            counter = 0;
            AddPickup();
        }

        /// <summary>
        /// Each frame while dead, the ship falls and fades until the death conversation expires.
        /// Example with timeDelta 16: fallSpeed goes from 0.25 to 0.298 and the ship drops about
        /// 4.8 units that frame, then about 5.5 the next.
        /// </summary>
        protected override void HandleDeath()
        {
            if (!isDead)
                return;
            if (Conversation.Expired && !triggeredChangeMap)
            {
                // Set before CompletelyFaded so that override lets the base run, and so the map
                // switch cannot repeat on later frames.
                triggeredChangeMap = true;
                ObjectLayer.SetCurrentMap(new Vector2(32, 208), "spacetrip", false);

                // disable bike.
                ((InvasionTrooper)ObjectLayer.Heroes[0]).DeactivateBike();

                CompletelyFaded();

                return;
            }

            counter += timeDelta;
            fallSpeed += timeDelta * 0.003f;

            base.HandleDeath();
            this.PosY += (timeDelta * fallSpeed);
            // Die runs every frame here, not once, because it is what lowers fade and fades each
            // limb.
            Die(Vector2.Zero, Vector2.Zero);
            foreach (Hexplosion hex in hexplosions)
                hex.Update(timeDelta * 5);
        }

        protected override void CompletelyFaded()
        {
            // Don't trigger complete dispose through this.
            if (!triggeredChangeMap)
                return;
            base.CompletelyFaded();
        }

        /// <summary>
        /// The first call clears states and takes the body out of terrain collision. Every call
        /// lowers fade by 0.5 per time unit, clamped at 0, and fades each limb. Example: fade 1
        /// with timeDelta 16 reaches 0 in one frame.
        /// </summary>
        public override void Die(Vector2 dev, Vector2 rand)
        {
            if (states.Count > 0) 
            {
                states.Clear();
                terrain.RemoveCollisionObject(BodyMask.TerrainObject);
                hasFaded = false;
            }

            this.fade -= 0.5f * timeDelta;
            if (fade < 0)
                fade = 0;

            foreach (Limb limb in actor.Limbs)
                DeathFade(limb, rand);
        }

        /// <summary>
        /// Always refuses damage, so the ship is beaten only through the segments that AlienShipAI
        /// checks.
        /// </summary>
        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            return false;
        }

        public override bool IsColliding(RectangleF check)
        {
            hitMask.X = rectMask.Pos.X;
            hitMask.Y = rectMask.Pos.Y - 10;
            return RectangleF.IsCollision(hitMask, check);
        }

        public override void Update()
        {
            // Positions change depending on the ship's position.

            Vector2 pos = this.Pos;
            // The flame group is anchored 80 left and 124 below the ship origin. Emitters 1 and 3
            // are then moved 80 lower, after AllPos is applied each frame.
            pos.X -= 80;
            pos.Y += 124;
            engineFlames.AllPos = pos;

            engineFlames.Particles[1].PosY += 80;
            engineFlames.Particles[3].PosY += 80;

            Vector2 limbPos;
            // One loop covers the three launchers and, for i below 2, the two engines, so it
            // relies on rocketMask holding 3 entries and engineMask 2.
            for (int i = 0; i < 3; i++)
            {
                limbPos = ((Limb)rocketMask[i].RelatedTile).TransformedPos;
                rocketMask[i].Rect.PosX = limbPos.X;
                rocketMask[i].Rect.PosY = limbPos.Y;
                // Launcher 1 sits 16 below its limb, launcher 2 sits 8 below, and launcher 3 sits
                // at the limb.
                if (i < 2)
                {
                    rocketMask[i].Rect.PosY += 16 - (i * 8); // yep, every different.

                    limbPos = ((Limb)engineMask[i].RelatedTile).TransformedPos;
                    engineMask[i].Rect.PosX = limbPos.X;
                    engineMask[i].Rect.PosY = limbPos.Y;
                    engineMask[i].Update(ObjectLayer.TimeDelta);
                }
                 rocketMask[i].Update(ObjectLayer.TimeDelta);
            }
            limbPos = ((Limb)orbMask.RelatedTile).TransformedPos;
            orbMask.Rect.PosX = limbPos.X;
            orbMask.Rect.PosY = limbPos.Y;
            orbMask.Update(ObjectLayer.TimeDelta);

            base.Update();
        }
    }
}
