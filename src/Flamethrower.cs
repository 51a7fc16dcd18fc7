using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Coat's weapon. Fire pours a stream of flame ahead for as long as it is held; the alternate
    /// fire turns the flame into one of Coat's moves: a drop in the air, an uppercut with Up, a
    /// flip with Block, and a charge otherwise. The attack state tells the moves apart.
    /// </summary>
    public class Flamethrower : Weapon
    {
        #region Fields
        protected const int stream = 1, charge = 2, uppercut = 3, drop = 4;
        protected const float flameStrength = 1f;
        /// <summary>
        /// Time between two burns, so an enemy in the flame is not hurt every frame.
        /// </summary>
        protected const float burnInterval = 10f;
        protected const float flameSpeed = 120f;

        protected FireballParticleSystem flames;
        protected RectangleF flameRect;
        protected float burnCounter;
        /// <summary>
        /// The owner's animation for the running move; the move is over once it has stopped.
        /// </summary>
        protected int moveAnim;
        #endregion

        protected Coat coat { get { return (Coat)owner; } }

        public Flamethrower(BasicHero owner)
            : base(owner)
        {
            flames = new FireballParticleSystem(owner.SceneManager, Vector3.Zero, owner.ObjectLayer.LayerCamera, 2, "Fireball_Coat", "");
            flames.AutoAdding = false;
            owner.SceneManager.AddLayer(flames);
            flameRect = new RectangleF(0, 0, 48, 16);
        }

        public override bool CanAttack(ButtonPress press)
        {
            return !owner.States.Contains(CharacterState.Charging);
        }

        protected override void StartAttack(ButtonPress press)
        {
            if (isAttacking)
                return;
            isAttacking = true;
            burnCounter = burnInterval;
            if (press != ButtonPress.Alternate)
            {
                attackState = stream;
                return;
            }

            if (owner.isAirborne)
            {
                attackState = drop;
                coat.FlameDrop();
            }
            else if (owner.Controls["Up", true])
            {
                attackState = uppercut;
                moveAnim = Coat.anim_Uppercut;
                coat.FlameUppercut();
            }
            else if (owner.Controls["block", true])
            {
                attackState = charge;
                moveAnim = owner.flipAnim;
                coat.FlameFlip();
            }
            else
            {
                attackState = charge;
                moveAnim = Coat.anim_Charge;
                coat.SetFlameCharge();
            }
        }

        public override void Update()
        {
            if (isAttacking)
            {
                Burn();
                if (attackState == stream)
                    isAttacking = owner.Controls["Fire", true];
                else if (attackState == drop)
                    isAttacking = !owner.OnGround;
                else
                    isAttacking = coat.IsAnim(moveAnim) && !coat.Tile.CurrentAnimation.Finished;
            }
            base.Update();
        }

        /// <summary>
        /// The stream burns a strip ahead of Coat, a move burns all around him.
        /// </summary>
        protected void Burn()
        {
            Vector2 centre = owner.CentrePos;
            float side = owner.FaceRight ? 1 : -1;
            if (attackState == stream)
            {
                flameRect.Width = 48;
                flameRect.Height = 16;
                flameRect.X = owner.FaceRight ? centre.X : centre.X - flameRect.Width;
                flames.AddParticle(new Vector3(centre.X + side * 16, centre.Y - 4, 0), new Vector3(side * flameSpeed, 0, 0));
            }
            else
            {
                flameRect.Width = flameRect.Height = 48;
                flameRect.X = centre.X - flameRect.Width / 2;
                flames.AddParticle(new Vector3(centre, 0), Vector3.Zero);
            }
            flameRect.Y = centre.Y - flameRect.Height / 2;

            burnCounter += timeDelta;
            if (burnCounter < burnInterval)
                return;
            burnCounter = 0;
            List<TerrainObject> enemies = owner.Terrain.IsCollidingWithEnemies(flameRect);
            foreach (TerrainObject ter in enemies)
            {
                ter.OwnerCharacter.TakeDamage(owner, flameStrength, false);
            }
        }
    }
}
