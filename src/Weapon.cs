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
    public class Weapon
    {
        protected Weapon()
        {
        }
        public Weapon(BipedalCharacter ownerCharacter)
        {
        }
        protected int attackState;
        protected bool continuousBurn;
        protected bool isAttacking;
        protected BasicHero owner;
        protected float timeDelta;
        public int AttackState { get; set; }
        public float ComboBar { get; set; }
        public float ComboMax { get; set; }
        public bool ContinuousBurn { get; set; }
        public virtual int FinalAttackState { get; set; }
        public int GetWeaponIndex { get; set; }
        public bool IsAttacking { get; set; }
        public BipedalCharacter OwnerCharacter { get; set; }
        public virtual bool Visible { get; set; }
        public virtual void Attack(ButtonPress press)
        {
        }
        public virtual bool CanAttack(ButtonPress press)
        {
            return default;
        }
        public virtual void Finish()
        {
        }
        public virtual void NewSceneCleanup()
        {
        }
        public virtual void PowerUp()
        {
        }
        protected virtual void StartAttack(ButtonPress press)
        {
        }
        public virtual void Update()
        {
        }
        public virtual void UpdateInactive()
        {
        }
    }
}
