using System;
using System.Collections.Generic;
using System.Globalization;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Melee enemy: walks back and forth until it sees a hero, charges, strikes, steps back, and
    /// charges again. Animations come in pairs, the odd one of each pair facing right.
    /// </summary>
    public class PatrolAndAttackAI : EnemyAI
    {
        /// <summary>
        /// Subclasses number their own states from 5 upwards.
        /// </summary>
        public class PatrolAndAttackStates
        {
            public const int Patrol = 0;
            public const int Attack = 1;
            public const int Charge = 2;
            public const int StepBack = 3;
        }

        protected float patrolSpeed;
        protected float attackDistance;
        protected float stepBackLimit;
        /// <summary>
        /// Distance walked in the current patrol leg or step-back.
        /// </summary>
        protected float patrolDistance;
        protected bool faceRight;
        protected bool seenEnemy;
        /// <summary>
        /// A charging enemy that never gives up keeps after the hero however far it runs.
        /// </summary>
        protected bool neverGiveUp;
        protected int level;

        private float patrolLimit;
        private float sight;
        private int patrolAnim;
        private int attackAnim;
        private int stepBackAnim;

        /// <summary>
        /// The fall-down and stand-up animations are listed for completeness: the enemy plays
        /// them itself while its AI is paused.
        /// </summary>
        public PatrolAndAttackAI(BipedalEnemy ownerCharacter, int patrolAnimation, int attackAnimation, int fallDownAnimation, int standUpAnimation, int stepBackAnimation, string variablePath)
            : base(ownerCharacter, variablePath)
        {
            patrolAnim = patrolAnimation;
            attackAnim = attackAnimation;
            stepBackAnim = stepBackAnimation;
            level = character.PowerLevel;
            faceRight = character.FaceRight;
        }

        /// <summary>
        /// The file lists, in order: patrol speed, patrol leg length, attack distance, step-back
        /// distance and sight.
        /// </summary>
        public override void SetVariables()
        {
            List<string> vars = StringHelper.GetVariables(varPath);
            NumberFormatInfo format = CultureInfo.InvariantCulture.NumberFormat;
            patrolSpeed = float.Parse(vars[0], format);
            patrolLimit = float.Parse(vars[1], format);
            attackDistance = float.Parse(vars[2], format);
            stepBackLimit = float.Parse(vars[3], format);
            sight = float.Parse(vars[4], format);
        }

        public override void ResetAI()
        {
            if (seenEnemy)
                SetCharge();
            else
                SetPatrol();
        }

        /// <summary>
        /// Sets one animation of a pair, the right-facing one when facingRight.
        /// </summary>
        private void SetPairAnimation(int anim, bool facingRight)
        {
            tile.SetAnimation(facingRight ? anim + 1 : anim);
        }

        private void FaceHero()
        {
            faceRight = dirFromHero.X > 0;
        }

        /// <summary>
        /// The step-back probe sits behind the body, the side it moves to.
        /// </summary>
        protected override void CheckWalkLedge()
        {
            if (state != PatrolAndAttackStates.StepBack)
            {
                base.CheckWalkLedge();
                return;
            }
            RectangleF body = character.Rect.MainRect;
            walkCheckMask.X = faceRight ? body.X - walkCheckMask.Width - 4 : body.X2 + 4;
            walkCheckMask.Y = body.Y2 - 4;
            walkCheck = terrain.IsCollidingWithRest(walkCheckMask) != null;
        }

        #region set states

        protected virtual void SetPatrol()
        {
            state = PatrolAndAttackStates.Patrol;
            patrolDistance = 0;
            SetPairAnimation(patrolAnim, faceRight);
        }

        protected virtual void SetCharge()
        {
            state = PatrolAndAttackStates.Charge;
            seenEnemy = true;
            FaceHero();
            SetPairAnimation(patrolAnim, faceRight);
        }

        protected virtual void SetAttack()
        {
            state = PatrolAndAttackStates.Attack;
            FaceHero();
            SetPairAnimation(attackAnim, faceRight);
        }

        protected virtual void SetStepBack()
        {
            state = PatrolAndAttackStates.StepBack;
            patrolDistance = 0;
            FaceHero();
            SetPairAnimation(stepBackAnim, faceRight);
        }

        #endregion

        #region handle states

        /// <summary>
        /// Walks until the leg is done, a wall or ledge is ahead, then turns; a hero in sight in
        /// front and at about the same height starts a charge.
        /// </summary>
        protected virtual void HandlePatrol()
        {
            if (!objectLayer.HerosDead && character.WithinHorizontalDistanceFromHero(sight) && character.VerticalDistanceFromHero < 64)
            {
                SetCharge();
                return;
            }

            float dist = timeDelta * patrolSpeed * (faceRight ? 1 : -1);
            bool blocked = !walkCheck || (faceRight ? rectMask.Collisions.Right : rectMask.Collisions.Left);
            if (!blocked)
            {
                Pos += dist * WalkDir;
                patrolDistance += Math.Abs(dist);
            }

            if (blocked || patrolDistance > patrolLimit)
            {
                faceRight = !faceRight;
                SetPatrol();
            }
        }

        protected virtual float FindChargeSpeed()
        {
            return patrolSpeed * timeDelta * 2;
        }

        /// <summary>
        /// Runs at the hero, stopping at ledges, and strikes once within attack distance. A hero
        /// beyond twice the sight is given up on, unless the AI never gives up.
        /// </summary>
        protected virtual void HandleCharge()
        {
            if (objectLayer.HerosDead || (!neverGiveUp && distFromHero > sight * 2))
            {
                seenEnemy = false;
                SetPatrol();
                return;
            }

            if (character.HorizontalDistanceFromHero < attackDistance)
            {
                SetAttack();
                return;
            }

            if (faceRight != dirFromHero.X > 0)
                SetCharge();

            if (walkCheck)
            {
                float speed = FindChargeSpeed();
                Pos += (faceRight ? speed : -speed) * WalkDir;
            }
        }

        /// <summary>
        /// The strike lasts as long as its animation; then the enemy steps back.
        /// </summary>
        protected virtual void HandleAttack()
        {
            if (tile.CurrentAnimation.Finished)
            {
                character.FinishAttack();
                SetStepBack();
            }
        }

        /// <summary>
        /// Backs away from the hero, staying on its ledge, then charges again.
        /// </summary>
        protected virtual void HandleStepBack()
        {
            float dist = timeDelta * patrolSpeed * (faceRight ? -1 : 1);
            if (WalkDir.X != 0)
                patrolDistance += dist;

            if (!walkCheck)
                dist = 0;

            Pos += dist * WalkDir;

            if (Math.Abs(patrolDistance) > stepBackLimit)
            {
                if (seenEnemy)
                    SetCharge();
                else
                    SetPatrol();
            }
        }

        #endregion

        public override void Update()
        {
            switch (state)
            {
                case PatrolAndAttackStates.Patrol:
                    HandlePatrol();
                    break;
                case PatrolAndAttackStates.Charge:
                    HandleCharge();
                    break;
                case PatrolAndAttackStates.Attack:
                    HandleAttack();
                    break;
                case PatrolAndAttackStates.StepBack:
                    HandleStepBack();
                    break;
            }
        }
    }
}
