using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Base of every enemy brain. It reads its tuning file on creation, forwards position and
    /// facing to the enemy it drives, and reads the scene, terrain and time step straight from
    /// that enemy, so they stay current even when the enemy swaps its tile.
    /// </summary>
    public abstract class EnemyAI
    {
        /// <summary>
        /// State the bike boss enters once dead, when the hero's bike speeds up to leave: its AI
        /// keeps running to open the doors (BikeBossAI.BikeBossState.OpenDoors).
        /// </summary>
        public const int bikeBossDeadState_bikeSpeedUp = 4;

        protected BipedalEnemy character;
        protected string varPath;
        protected string name;
        protected int state;

        /// <summary>
        /// True while the 4 by 8 probe placed by CheckWalkLedge touches ground, so walking on
        /// cannot step off a ledge.
        /// </summary>
        protected bool walkCheck;
        protected RectangleF walkCheckMask;

        #region owner forwarding

        protected ObjectLayer objectLayer { get { return character.ObjectLayer; } }
        protected SceneManager sceneManager { get { return character.SceneManager; } }
        protected Camera camera { get { return character.ObjectLayer.LayerCamera; } }
        protected Terrain terrain { get { return character.Terrain; } }
        protected Tile tile { get { return character.Tile; } }
        protected RectangularMask rectMask { get { return character.BodyMask; } }
        protected float timeDelta { get { return character.timeDelta; } }

        /// <summary>
        /// Direction and distance to the closest hero, as the enemy last measured them (every
        /// frame, and again on each ClosestHero call).
        /// </summary>
        protected Vector2 dirFromHero { get { return character.DirFromHero; } }
        protected float distFromHero { get { return character.DistFromHero; } }

        public int State { get { return state; } }
        public bool FaceRight { get { return character.FaceRight; } }
        public Vector2 WalkDir { get { return character.WalkDir; } }

        public Vector2 Pos
        {
            get { return character.Pos; }
            set { character.Pos = value; }
        }

        public float PosX
        {
            get { return character.PosX; }
            set { character.PosX = value; }
        }

        public float PosY
        {
            get { return character.PosY; }
            set { character.PosY = value; }
        }

        #endregion

        /// <summary>
        /// An enemy is knocked out of its current action by a hit unless its AI says otherwise.
        /// </summary>
        public virtual bool CanFlinch { get { return true; } }

        /// <summary>
        /// The AI reads its variables file here, so a subclass that reads fields in SetVariables
        /// must not need its own constructor to have run.
        /// </summary>
        public EnemyAI(BipedalEnemy ownerCharacter, string variablePath)
        {
            // The ledge probe starts with ground ahead.
            walkCheckMask = new RectangleF(0, 0, 4, 8);
            walkCheck = true;
            character = ownerCharacter;
            varPath = variablePath;
            name = ownerCharacter.Name;
            SetVariables();
        }

        /// <summary>
        /// Measures the closest hero again, refreshing dirFromHero and distFromHero.
        /// </summary>
        public virtual BipedalCharacter ClosestHero()
        {
            return character.ClosestHero();
        }

        /// <summary>
        /// Puts the probe 4 pixels past the body on the side it faces, at foot height, and checks
        /// for ground there.
        /// </summary>
        protected virtual void CheckWalkLedge()
        {
            RectangleF body = character.Rect.MainRect;
            float add = 4;
            walkCheckMask.X = character.FaceRight ? body.X2 + add : body.X - walkCheckMask.Width - add;
            walkCheckMask.Y = body.Y2 - 4;
            walkCheck = terrain.IsCollidingWithRest(walkCheckMask) != null;
        }

        public virtual bool CheckCanTakeDamage()
        {
            return true;
        }

        /// <summary>
        /// An AI that still has a death sequence to play holds the enemy's final fade back.
        /// </summary>
        public virtual bool CanCompletelyFade()
        {
            return true;
        }

        /// <summary>
        /// Runs every frame, even while the enemy is stunned, so the ledge probe never goes stale.
        /// </summary>
        public virtual void IndependentUpdate()
        {
            CheckWalkLedge();
        }

        /// <summary>
        /// Called once the fade-in ends: the AI takes its bearing on the closest hero.
        /// </summary>
        public virtual void SetActive()
        {
            ClosestHero();
        }

        /// <summary>
        /// A dying enemy stops stepping; AIs that own particles or sounds switch them off too.
        /// </summary>
        public virtual void DisableEffects()
        {
            walkCheck = false;
        }

        /// <summary>
        /// The base AI holds nothing disposable; it only stops stepping.
        /// </summary>
        public virtual void Dispose()
        {
            walkCheck = false;
        }

        public abstract void SetVariables();

        public abstract void ResetAI();

        public abstract void Update();
    }
}
