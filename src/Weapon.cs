using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Base of every hero weapon. BasicHero calls Attack while its attack buttons are down and
    /// Update once a frame; a weapon in the holster only gets UpdateInactive.
    /// </summary>
    public abstract class Weapon
    {
        #region Fields
        protected BasicHero owner;

        /// <summary>
        /// Step of the current attack: 0 while idle, raised by one for each attack that starts and
        /// back to 0 once the attack is over.
        /// </summary>
        protected int attackState;
        protected bool isAttacking;

        /// <summary>
        /// A continuous-burn weapon drains the trooper's heat gauge while it fires; on by default,
        /// weapons that pay per shot switch it off.
        /// </summary>
        protected bool continuousBurn;

        /// <summary>
        /// The owner's frame time, taken on every Attack and Update.
        /// </summary>
        protected float timeDelta;
        protected bool visible;
        #endregion

        #region Properties
        public BipedalCharacter OwnerCharacter { get { return owner; } }
        public int AttackState { get { return attackState; } }
        public bool IsAttacking { get { return isAttacking; } }
        public bool ContinuousBurn { get { return continuousBurn; } }

        /// <summary>
        /// The last step a combo may reach; an attack is refused once attackState has gone past it.
        /// </summary>
        public virtual int FinalAttackState { get { return 4; } }

        /// <summary>
        /// How far the current combo has got, out of ComboMax.
        /// </summary>
        public float ComboBar { get { return attackState; } }
        public float ComboMax { get { return FinalAttackState; } }

        /// <summary>
        /// The weapon code of TrooperWeaponID, the same numbers the pickups and the save games use.
        /// </summary>
        public int GetWeaponIndex
        {
            get
            {
                if (this is RocketRifle) return TrooperWeaponID.ROCKETRIFLE;
                if (this is FlakRifle) return TrooperWeaponID.FLAKRIFLE;
                if (this is GrenadeRifle) return TrooperWeaponID.GRENADELAUNCHER;
                return TrooperWeaponID.PLASMARIFLE;
            }
        }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }
        #endregion

        public Weapon(BipedalCharacter ownerCharacter)
        {
            owner = (BasicHero)ownerCharacter;
            continuousBurn = true;
            visible = true;
        }

        /// <summary>
        /// Starts an attack, or keeps a held one going, when CanAttack allows it. A press that
        /// finds no attack running opens a new step.
        /// </summary>
        public virtual void Attack(ButtonPress press)
        {
            timeDelta = owner.timeDelta;
            if (!CanAttack(press))
                return;
            if (!isAttacking)
                attackState++;
            StartAttack(press);
        }

        public virtual bool CanAttack(ButtonPress press)
        {
            return attackState <= FinalAttackState;
        }

        protected abstract void StartAttack(ButtonPress press);

        /// <summary>
        /// Ends the attack at once, as when the owner is hit.
        /// </summary>
        public virtual void Finish()
        {
            attackState = 0;
            isAttacking = false;
        }

        /// <summary>
        /// Nothing may still be attacking when the scene changes.
        /// </summary>
        public virtual void NewSceneCleanup()
        {
            Finish();
        }

        /// <summary>
        /// A maximum charge also fills a trooper's heat gauge.
        /// </summary>
        public virtual void PowerUp()
        {
            InvasionTrooper trooper = owner as InvasionTrooper;
            if (trooper != null)
                trooper.Fuel = 100;
        }

        /// <summary>
        /// The rifles call this last, after they have decided whether the attack goes on; an
        /// attack that has stopped clears its step.
        /// </summary>
        public virtual void Update()
        {
            timeDelta = owner.timeDelta;
            if (!isAttacking)
                attackState = 0;
        }

        public virtual void UpdateInactive()
        {
            timeDelta = owner.timeDelta;
        }
    }
}
