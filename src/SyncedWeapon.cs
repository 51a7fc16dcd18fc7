using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// A hand-held weapon drawn by its own tile, which plays the owner's animation frame for
    /// frame (the tile is a clone of the owner's). Each press is one step of a combo: step n plays
    /// attackAnims[n - 1] on the owner, and the mask in front of the owner hurts the enemies it
    /// touches as the frames go by.
    /// </summary>
    public abstract class SyncedWeapon : Weapon
    {
        #region Fields

        protected Tile tile;
        protected int[] attackAnims;

        /// <summary>
        /// Index into attackAnims of the attack being played.
        /// </summary>
        protected int curAttackAnim;

        /// <summary>
        /// Set once the current attack has hit something; from then on it passes over enemies
        /// that are still invulnerable from an earlier hit.
        /// </summary>
        protected bool hurtWithCurrentAnim;

        /// <summary>
        /// The owner's frame at the last collision check, so each frame is checked once.
        /// </summary>
        protected int lastFrame;
        protected RectangleTerrain mask;

        /// <summary>
        /// Offset of the mask from the owner's position.
        /// </summary>
        protected Vector2 dev;
        protected float strength;
        #endregion

        #region Properties
        public Tile Tile { get { return tile; } }
        public int AttackAnim { get { return curAttackAnim; } }
        public ObjectLayer ObjectLayer { get { return owner.ObjectLayer; } }
        public SceneManager SceneManager { get { return owner.SceneManager; } }
        public Terrain Terrain { get { return owner.Terrain; } }
        public Camera Camera { get { return owner.ObjectLayer.LayerCamera; } }

        /// <summary>
        /// True while the last attack of the list, the falling finisher, is playing.
        /// </summary>
        public bool InFinishingAttack
        {
            get { return isAttacking && curAttackAnim == attackAnims.Length - 1; }
        }

        /// <summary>
        /// The attack is over once the owner's animation has played out.
        /// </summary>
        public virtual bool CanFinishAttack
        {
            get { return isAttacking && owner.Tile.CurrentAnimation.Finished; }
        }
        #endregion

        public SyncedWeapon(BasicHero ownerCharacter)
            : base(ownerCharacter)
        {
        }

        /// <summary>
        /// Every accepted press is a new combo step, even while the last one is still playing.
        /// </summary>
        public override void Attack(ButtonPress press)
        {
            timeDelta = owner.timeDelta;
            if (!CanAttack(press))
                return;
            attackState++;
            StartAttack(press);
        }

        /// <summary>
        /// Plays the attack of the current step.
        /// </summary>
        protected override void StartAttack(ButtonPress press)
        {
            curAttackAnim = attackState - 1;
            SetAttack(attackAnims[curAttackAnim]);
        }

        /// <summary>
        /// Puts the owner into the given animation as an attack.
        /// </summary>
        public virtual void SetAttack(int attack)
        {
            owner.SetAnimation(attack);
            hurtWithCurrentAnim = false;
            isAttacking = true;
            lastFrame = 0;
            UpdateTile();
        }

        /// <summary>
        /// Brings the weapon's tile onto the owner's current animation, frame and place.
        /// </summary>
        public virtual void UpdateTile()
        {
            Tile body = owner.Tile;
            tile.CurAnim = body.CurAnim;
            tile.CurrentAnimation.CurFrame = body.CurrentAnimation.CurFrame;
            tile.Pos = body.Pos;
            tile.Roll = body.Roll;
            tile.MirrorHorizontal = body.MirrorHorizontal;
        }

        public override void Update()
        {
            base.Update();
            UpdateMask();
        }

        /// <summary>
        /// Moves the mask onto the blade.
        /// </summary>
        protected abstract void UpdateMask();

        /// <summary>
        /// Damage of a hit with the current attack.
        /// </summary>
        protected abstract float FindFinalStrength();

        /// <summary>
        /// Hurts every enemy under the mask.
        /// </summary>
        protected virtual void CheckCollision()
        {
            List<TerrainObject> enemies = Terrain.IsCollidingWithEnemies(mask.MainRect);
            foreach (TerrainObject ter in enemies)
            {
                BipedalCharacter enemy = ter.OwnerCharacter;
                if (enemy.IsDead || (enemy.Invulnerable && hurtWithCurrentAnim))
                    continue;
                SetDamage(enemy, dev);
                hurtWithCurrentAnim = true;
            }
        }

        /// <summary>
        /// A stunning hit landing at the owner's position plus dev.
        /// </summary>
        public virtual void SetDamage(BipedalCharacter enemy, Vector2 dev)
        {
            SetDamage(enemy, owner.Pos + dev, true);
        }

        /// <summary>
        /// Hits the enemy with the current attack's strength; blood sprays where the hit landed.
        /// A hit that lands charges the owner's combo meter, and a kill counts for the stage and
        /// the score.
        /// </summary>
        public virtual void SetDamage(BipedalCharacter enemy, Vector2 pos, bool stun)
        {
            float damage = FindFinalStrength();
            if (!enemy.TakeDamage(owner, damage, stun))
                return;
            enemy.LaunchBlood(0.25f, pos);
            owner.AddComboCharge(damage);
        }
    }
}
