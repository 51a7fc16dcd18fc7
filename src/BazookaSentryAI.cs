/*
 * These ShooterAI overrides (InitBullets, LaunchShot and UpdateShot) drive one HomingRocket for
 * the sentry. The rocket shares three particle systems for fire, smoke and rocket flame; each is
 * created once and registered as a scene layer. LaunchShot aims at the closest hero from a point
 * offset from the sentry's centre. Dispose removes the three layers before disposing the rocket.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
namespace Invasion
{
    /// <summary>
    /// The AI for BazookaSentry enemies. 
    /// </summary>
    public class BazookaSentryAI : ShooterAI
    {
        /// <summary>
        /// One rocket per AI; every launch goes through this same object.
        /// </summary>
        private HomingRocket rocket;
        Vector3 startPos;
        Vector3 startDir;
        protected FireballParticleSystem fireTrailSystem;
        protected ProjectileTrailParticleSystem smokeTrailSystem;
        protected FireTrailParticleSystem rocketTrailSystem;
        protected BazookaSentry BazookaSentry { get { return (BazookaSentry)character; } }
        public override bool CanFlinch { get { return false; } }
        public BazookaSentryAI(BipedalEnemy owner, bool doKamikaze)
            : base(owner, 0, BazookaSentry.anim_DuckShoot, BazookaSentry.anim_Wait, 
            StringHelper.Home + "Variables\\BazookaSentry\\ShooterAI.txt")
        {
            // Points along +X; LaunchShot flips only the X sign to match facing.
            startDir = new Vector3(1.0f, 0.0f, 0.0f);
            startPos = Vector3.Zero;
        }
        protected override void InitBullets()
        {
            InitialiseParticleSystems();
            // The three systems are passed by ref, so they must exist first; the call just above
            // ensures that.
            rocket = new HomingRocket(ref fireTrailSystem, ref smokeTrailSystem, ref rocketTrailSystem, character);
            rocket.HomingActivateDelayTime = 8.0f;
        }
        /// <summary>
        /// Builds each system only when its field is null and adds it to the scene only when it is
        /// not already a layer, so repeat calls create neither duplicate systems nor duplicate
        /// layers.
        /// </summary>
        private void InitialiseParticleSystems()
        {
            if (fireTrailSystem == null)
            {
                fireTrailSystem = new FireballParticleSystem(character.SceneManager, Vector3.Zero, camera, 2, "Fireball_Fire", "");
                fireTrailSystem.AutoAdding = false;
            }
            if (!character.SceneManager.Layers.Contains(fireTrailSystem))
                character.SceneManager.AddLayer(fireTrailSystem);
            if (smokeTrailSystem == null)
            {
                smokeTrailSystem = new ProjectileTrailParticleSystem(character.SceneManager, Vector3.Zero, camera, 3, "Rocket_Smoke");
                smokeTrailSystem.AutoAdding = false;
            }
            if (!character.SceneManager.Layers.Contains(smokeTrailSystem))
                character.SceneManager.AddLayer(smokeTrailSystem);
            if (rocketTrailSystem == null)
            {
                rocketTrailSystem = new FireTrailParticleSystem(character.SceneManager, Vector3.Zero, camera, 2, "Rocket_Fire");
                rocketTrailSystem.AutoAdding = false;
            }
            if (!character.SceneManager.Layers.Contains(rocketTrailSystem))
                character.SceneManager.AddLayer(rocketTrailSystem);
        }
        public override void DisableEffects()
        {
            // The rocket is exploded before the base class shuts down its own effects. The
            // sentry's Destroy calls this.
            rocket.Explode();
            base.DisableEffects();
        }
        protected override void LaunchShot()
        {
            BipedalCharacter closest = ClosestHero();
            // With no hero found nothing is launched, and startPos keeps its last value.
            if (closest == null) return;
            startPos = new Vector3(character.CentrePos, 0.0f);
            // Example: facing left with xShotDev 10 and yShotDev -5 from centre (100, 50) gives
            // start (90, 45, 0) and direction (-1, 0, 0).
            startPos.X += (FaceRight ? xShotDev : -xShotDev);
            startPos.Y += yShotDev;
            startDir.X = FaceRight ? 1 : -1;
            rocket.Launch(startPos, startDir, closest, ((BasicHero)objectLayer.Heroes[0]).JetPackActivated ? 1 : 1);
        }
        protected override void UpdateShot()
        {
            rocket.Update();
        }
        public override void Dispose()
        {
            // Layers are removed and disposed through the scene manager before the rocket that was
            // given them.
            sceneManager.RemoveAndDisposeLayer(rocketTrailSystem);
            sceneManager.RemoveAndDisposeLayer(fireTrailSystem);
            sceneManager.RemoveAndDisposeLayer(smokeTrailSystem);
            rocket.Dispose();
            base.Dispose();
        }
        public void TriggerExplosion()
        {
            // Sets the inherited counter one unit past limit.
            counter = limit + 1.0f;
        }
    }
}
