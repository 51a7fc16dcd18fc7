/*
 * Drives an enemy that cycles through three states. It charges with particles for its next attack,
 * fires a lightning or fire projectile, then shrinks away horizontally and grows back at a new
 * spot. SetCharge picks the attack and turns on its particles, and HandleCharge calls SetAttack
 * once chargeTime has passed. HandleAttack launches once, then keeps calling SetSwitch until a
 * spot is accepted. HandleSwitch ends in SetCharge. Update always updates the projectile before
 * running the current state's handler.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class PraxusAI : EnemyAI
    {
        public class PraxusStates : IAIStates
        {
            public const int Charge = 0;
            public const int Switch = 1;
            public const int Attack = 2;
        }

        public class PraxusAttacks
        {
            public const int Lightning = 0;
            public const int Flame = 1;
        }

        /// <summary>
        /// Time spent in the current state, reset on each state change.
        /// </summary>
        protected float counter;
        /// <summary>
        /// Charge length read from file; the attack timings are fractions of it.
        /// </summary>
        protected float chargeTime;
        protected Vector2 nextPos;
        /// <summary>
        /// True while the tile shrinks before the move to nextPos, false while it grows back.
        /// </summary>
        protected bool shrinking;

        private CustomParticleSystem lightningParticles;
        private CustomParticleSystem flameParticles;
        private CustomParticleSystem sparks;

        private RodanProjectile projectile;

        protected bool launched;
        protected int nextAttack;
        protected PraxusAttacks attack;

        public PraxusAI(BipedalEnemy ownerCharacter)
            : base(ownerCharacter, StringHelper.Home + "Variables\\Praxus\\PraxusAI.txt")
        {
            // Particles and the projectile must exist before SetSwitch, whose cycle leads into
            // SetCharge, which uses them.
            LoadParticles();
            SetSwitch();
        }

        public override void ResetAI()
        {
            // SetCharge sets the Charge state first, so if SetSwitch rejects its spot, the AI
            // still charges.
            SetCharge();
            SetSwitch();
        }

        protected void LoadParticles()
        {
            String path = StringHelper.Home + "Effects\\\\praxuselectric.xml";
            XElement node = WimbledonGlobal.GetRootNode(path);
            // Lightning and sparks load the same effect file; sparks then last a quarter as long.
            lightningParticles = new CustomParticleSystem(character.SceneManager, Vector3.Zero, objectLayer.LayerCamera, 2, character.Name + "Lightning");
            lightningParticles.Import(node);

            sparks = new CustomParticleSystem(character.SceneManager, Vector3.Zero, objectLayer.LayerCamera, 2, character.Name + "Sparks");
            sparks.Import(node);
            sparks.Settings.Duration = TimeSpan.FromTicks(sparks.Settings.Duration.Ticks / 4);

            path = StringHelper.Home + "Effects\\\\praxusfire.xml";
            node = WimbledonGlobal.GetRootNode(path);
            flameParticles = new CustomParticleSystem(character.SceneManager, Vector3.Zero, objectLayer.LayerCamera, 2, character.Name + "Fire");
            flameParticles.Import(node);

            // All emitters start off; SetCharge turns on the one for the chosen attack.
            DisableParticles();
            character.SceneManager.AddLayer(lightningParticles);
            character.SceneManager.AddLayer(flameParticles);
            character.SceneManager.AddLayer(sparks);

            projectile = new RodanProjectile(character);
        }

        public override void Dispose()
        {
            base.Dispose();
            projectile.Dispose();
            sceneManager.RemoveAndDisposeLayer(flameParticles);
            sceneManager.RemoveAndDisposeLayer(lightningParticles);
            sceneManager.RemoveAndDisposeLayer(sparks);
        }

        public override void SetVariables()
        {
            var readVars = StringHelper.GetVariables(varPath);
            // The first value in the file is the charge time.
            chargeTime = Convert.ToInt32(readVars[0]);
        }

        protected void SetAttack()
        {
            // Animation 5 when the hero is to the right, 4 otherwise.
            character.Tile.SetAnimation(character.DirFromHero.X > 0 ? 5 : 4);
            state = PraxusStates.Attack;

            launched = false;
            counter = 0;
        }

        protected void SetCharge()
        {
            counter = 0;
            character.SetAnimation(0);
            state = PraxusStates.Charge;

            SoundEngine.PlaySound("praxuslaugh");
            
            // Picks lightning or fire. A repeat of the last attack gets one reroll, so two in a
            // row is less likely but still possible.
            int lastAttack = nextAttack;
            nextAttack = Gus.NextInt(0, 2);
            if(nextAttack == lastAttack)
                nextAttack = Gus.NextInt(0, 2);
            switch(nextAttack)
            {
                case PraxusAttacks.Flame:
                    flameParticles.AutoAdding = true;
                    break;
                case PraxusAttacks.Lightning:
                    lightningParticles.AutoAdding = true;
                    // Lightning also lays out the projectile's LightningDevs points, which
                    // HandleCharge marks with sparks.
                    projectile.SetupLightningDev();
                    break;
                default:
                    break;
            }

            SetParticlePos();
        }

        protected void SetParticlePos()
        {
            switch (nextAttack)
            {
                case PraxusAttacks.Flame:
                    flameParticles.Pos = character.CentrePos;
                    flameParticles.PosY += 24;
                    break;
                case PraxusAttacks.Lightning:
                    lightningParticles.Pos = character.CentrePos;
                    lightningParticles.PosY += 16;
                    sparks.Pos = lightningParticles.Pos;
                    break;
                default:
                    break;
            }
        }

        public void DisableParticles()
        {
            flameParticles.AutoAdding = false;
            lightningParticles.AutoAdding = false;
            sparks.AutoAdding = false;
        }

        public void DestroyParticles()
        {
            DisableParticles();
            projectile.Dispose();
        }

        protected void SetSwitch()
        {
            // The offset is 64 times NextInt(-4, 5), and a zero roll is retried once. Example:
            // PosX 1000 and a roll of 3 give nextPos.X 1192.
            nextPos = new Vector2(Gus.NextInt(-4, 5) * 64, PosY);
            if(nextPos.X == 0)
                nextPos.X = Gus.NextInt(-4, 5) * 64;
            nextPos.X += PosX;
            // Candidate body rect, made 4 shorter so a spot resting on the ground doesn't count as
            // touching terrain.
            RectangleF rect = new RectangleF(nextPos.X, nextPos.Y, character.Rect.Dimensions.X, character.Rect.Dimensions.Y - 4);

            // if a position is offscreen, don't switch to that position
            if (!RectangleF.IsCollision(rect, objectLayer.LayerCamera.Rect))
                return;
            // if a position is colliding with terrain
            else if (terrain.IsCollidingWithRest(rect) != null)
                return;

            // Made 2 taller than the body, the rect must reach terrain, so the spot has ground
            // underneath.
            rect.Height = character.Rect.Dimensions.Y + 2;
            if (terrain.IsCollidingWithRest(rect) == null)
                return;

            // Reached only when the spot is on camera, free and grounded. Any rejection above
            // leaves the state unchanged, so HandleAttack retries every frame after its switch
            // time.
            counter = 0;
            state = PraxusStates.Switch;
            shrinking = true;
            character.BodyMask.TerrainObject.IgnoreGravity = true;   // switch off gravity
        }

        protected void HandleAttack()
        {
            counter += timeDelta;
            // Example: with chargeTime 90, the projectile launches once when counter passes 30,
            // and switching starts after 60.
            if (counter > chargeTime / 3 && !launched)
            {
                launched = true;
                RodanProjectile.ProjType projType;
                switch (nextAttack)
                {
                    case PraxusAttacks.Lightning:
                        projType = RodanProjectile.ProjType.LightningDev;
                        break;
                    default:
                        projType = RodanProjectile.ProjType.FireStream;
                        break;
                }
                projectile.Launch(projType, Vector2.Zero);
            }

            if (counter > chargeTime / 1.5f)
                SetSwitch();
        }

        protected void HandleCharge()
        {
            if (nextAttack == PraxusAttacks.Lightning)
            {
                // While lightning charges, a spark is added at every LightningDevs point each
                // frame.
                for (int i = 0; i < projectile.LightningDevs.GetLength(0); i++)
                {
                    for (int j = 0; j < projectile.LightningDevs.GetLength(1); j++)
                    {
                        Vector3 pos = new Vector3(projectile.LightningDevs[i, j].X, projectile.LightningDevs[i, j].Y, 0);
                        sparks.AddParticle(pos, Vector3.Zero);
                    }
                }
            }
            // The particles follow the character while it charges.
            SetParticlePos();

            counter += timeDelta;
            if (counter > chargeTime)
            {
                DisableParticles();
                SetAttack();
            }
        }

        protected void HandleSwitch()
        {
            // Scale changes by 0.05 per time unit, so shrinking to 0 or growing back to 1 takes
            // about 20 units each.
            float change = timeDelta * 0.05f;
            if (shrinking)
                change *= -1;

            // Moves X by half the width change so the tile shrinks and grows about its centre.
            PosX -= change * tile.Dimensions.X * 0.50f;
            tile.Scale += new Vector2(change, 0);

            if (tile.Scale.X > 1)
            {
                tile.Scale = new Vector2(1);
                character.BodyMask.TerrainObject.IgnoreGravity = false;   // switch gravity back on
                SetCharge();
            }
            else if (tile.Scale.X < 0 && shrinking)
            {
                // Fully shrunk: move to the target spot and start growing.
                shrinking = false;
                this.Pos = nextPos;
            }
        }

        public override void Update()
        {
            // The projectile updates in every state, so a launched attack keeps running during the
            // switch.
            projectile.Update();

            switch (state)
            {
                case PraxusStates.Charge:
                    HandleCharge();
                    break;
                case PraxusStates.Switch:
                    HandleSwitch();
                    break;
                case PraxusStates.Attack:
                    HandleAttack();
                    break;
                default:
                    break;
            }
        }
    }
}
