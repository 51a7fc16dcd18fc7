using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Wimbledon;

namespace Invasion
{
    public class PatrolAndAttackAI : EnemyAI
    {
        public PatrolAndAttackAI(BipedalEnemy ownerCharacter, int p1, int p2, int p3, int p4, int p5, string variablePath)
        {
        }
        protected PatrolAndAttackAI()
        {
        }
        protected float attackDistance;
        protected bool faceRight;
        protected int level;
        protected bool neverGiveUp;
        protected float patrolDistance;
        protected float patrolSpeed;
        protected bool seenEnemy;
        protected float stepBackLimit;
        protected virtual float FindChargeSpeed()
        {
            return default;
        }
        protected virtual void HandleAttack()
        {
        }
        protected virtual void HandleCharge()
        {
        }
        protected virtual void HandlePatrol()
        {
        }
        protected virtual void HandleStepBack()
        {
        }
        protected virtual void SetAttack()
        {
        }
        protected virtual void SetCharge()
        {
        }
        protected virtual void SetPatrol()
        {
        }
        protected virtual void SetStepBack()
        {
        }
    }
}
