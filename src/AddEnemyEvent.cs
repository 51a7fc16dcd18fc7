using System;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Level prop that spawns enemies of one type at its position, one at a time: the next comes
    /// once the last is dead, until the quota has been spawned. Each is placed asleep and wakes
    /// once the camera is within a screen's width; the first is placed with the level, so a
    /// level's enemies are on the object layer from the start. An ends-level prop moves on to
    /// the next stage once its whole quota is dead.
    /// </summary>
    public class AddEnemyEvent : Event
    {
        /// <summary>
        /// Health passed to enemies whose class sets its own by difficulty.
        /// </summary>
        protected const int defaultHealth = 3;

        /// <summary>
        /// The score for each enemy killed.
        /// </summary>
        protected const int killScore = 100;

        private EnemyType type;
        protected Vector2 pos;
        protected int enemyLevel;
        protected int quota;
        protected bool endsLevel;
        protected string pickupName;

        protected BipedalEnemy enemy;
        protected bool awake;
        protected int spawned;

        /// <summary>
        /// The last parameter names the pickup each enemy drops ("" for none).
        /// </summary>
        internal AddEnemyEvent(ObjectLayer objectLayer, EnemyType type, Vector2 pos, int enemyLevel, int quota, bool endsLevel, string name, string pickupName)
            : base(objectLayer, name)
        {
            this.type = type;
            this.pos = pos;
            this.enemyLevel = enemyLevel;
            this.quota = quota;
            this.endsLevel = endsLevel;
            this.pickupName = pickupName;
            AddPickupEvent.UsePickupFactory(objectLayer);
            Spawn();
        }

        /// <summary>
        /// Builds the enemy an EnemyType names, with that type's constructor flags. Types with no
        /// enemy class give null.
        /// </summary>
        internal static BipedalEnemy CreateEnemy(EnemyType type, ObjectLayer objectLayer, int enemyLevel)
        {
            switch (type)
            {
                case EnemyType.Sentry: return new Sentry(objectLayer, defaultHealth, enemyLevel, false);
                case EnemyType.GrenadeSentry: return new Sentry(objectLayer, defaultHealth, enemyLevel, true);
                case EnemyType.MachineGunner: return new MachineGunner(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Cypher: return new Cypher(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.BazookaSentry: return new BazookaSentry(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Rodan: return new Rodan(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Runner: return new Runner(objectLayer, defaultHealth, enemyLevel, false, false);
                case EnemyType.RunnerTurret: return new Runner(objectLayer, defaultHealth, enemyLevel, false, true);
                case EnemyType.Frank: return new Frank(objectLayer, defaultHealth, enemyLevel, false);
                case EnemyType.Zombie: return new Zombie(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.CorpseZombie:
                    Zombie corpse = new Zombie(objectLayer, defaultHealth, enemyLevel);
                    corpse.SetCorpse();
                    return corpse;
                case EnemyType.Shepherd: return new Shepherd(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.ShieldKnight: return new ShieldKnight(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Leviathan: return new Leviathan(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Praxus: return new Praxus(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Ghoul: return new Ghoul(objectLayer, defaultHealth, enemyLevel, false);
                case EnemyType.RushingGhoul: return new Ghoul(objectLayer, defaultHealth, enemyLevel, true);
                case EnemyType.Bird: return new Bird(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Bateman: return new Bateman(objectLayer, defaultHealth, enemyLevel);
                case EnemyType.Turret: return new Turret(objectLayer, 10, enemyLevel);
                case EnemyType.TargetDummy: return new TargetDummy(objectLayer, defaultHealth, enemyLevel);
                default: return null;
            }
        }

        /// <summary>
        /// The stage whose levels include the current map moves on to its next stage.
        /// </summary>
        protected void EndLevel()
        {
            foreach (GameStage stage in GameConfig.aStages)
            {
                if (Array.Exists(stage.MapNameList, n => n.Equals(owner.CurrentMap.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    GameScreen.ChangeStage(stage.NextStage);
                    return;
                }
            }
        }

        /// <summary>
        /// Places the next enemy of the quota, asleep; none when enemies are disabled or the type
        /// has no class.
        /// </summary>
        protected void Spawn()
        {
            enemy = GameConfig.bDisableEnemies ? null : CreateEnemy(type, owner, enemyLevel);
            if (enemy == null)
            {
                return;
            }

            spawned++;
            awake = false;
            owner.AddCharacter(enemy);
            enemy.Pos = pos;
            // A corpse lies where it is until hit, and Bateman wakes himself when a hero comes near.
            if (type != EnemyType.CorpseZombie && type != EnemyType.Bateman)
                enemy.SetInActive();
            enemy.PickupName = pickupName;
        }

        /// <summary>
        /// Whatever weapon killed it, the enemy counts for the hero closest to it: one more
        /// enemy killed, and its score.
        /// </summary>
        protected void CreditKill()
        {
            Vector2 dir = Vector2.Zero;
            Hero hero = null;
            owner.DistFromClosestHero(enemy.CentrePos, ref dir, ref hero);
            if (hero != null)
            {
                ((BasicHero)hero.Character).AddDeadEnemy();
                ((BasicHero)hero.Character).AddScore(killScore);
            }
        }

        public override void Update()
        {
            if (enemy == null)
            {
                isActive = false;
                return;
            }

            if (!awake)
            {
                if (Math.Abs(pos.X - camera.Rect.Centre.X) > camera.Rect.Width)
                {
                    return;
                }
                awake = true;
                // A corpse lies inactive until it is hit.
                if (type != EnemyType.CorpseZombie)
                    enemy.SetActive();
                return;
            }

            if (!enemy.IsDead)
            {
                return;
            }
            CreditKill();

            if (spawned < quota)
            {
                Spawn();
                return;
            }

            isActive = false;
            if (endsLevel)
            {
                EndLevel();
            }
        }
    }
}
