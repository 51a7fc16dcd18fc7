using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A walking character on an object layer: it runs, jumps and falls, takes damage, is thrown
    /// back, knocked down and frozen, dies and fades out. Its body is a rectangular mask in the
    /// layer's terrain: the character moves itself, the terrain applies gravity and pushes the
    /// mask out of solid ground, and the next update reads the mask back into Pos.
    /// </summary>
    public class BipedalCharacter : FrameCharacter, IGiver
    {
        #region State ids and animations

        protected const int running = 2;
        protected const int falling = State.Fall;
        protected const int crawl = 4;
        protected const int wallSlide = 5;
        protected const int flip = 6;

        /// <summary>
        /// Clip ids of the trooper sheet as the flak rifle names them.
        /// </summary>
        public enum CharacterAnims
        {
            Stand = 0,
            Run = 4,
            RunToShootForward = 6,
            RunShootForward = 6,
            RunToBlastUp = 8,
            Jump = 10,
            JumpToStandToBlastUp = 12,
            JumpPeak = 16,
            JumpPeakToStandToBlastUp = 18,
            StandToBlastUp = 26,
            BlastUp = 30,
            Crouch = 32,
            CrouchToShootForward = 24,
        }

        /// <summary>
        /// Hero state ids the engine knows.
        /// </summary>
        public static class HeroStates
        {
            public const int Climbing = wallSlide;
        }

        /// <summary>
        /// Clip ids of the runner sheet.
        /// </summary>
        public enum RetardAnims
        {
            Fall = 6,
        }

        #endregion

        #region Fields

        static readonly Random random = new Random();

        protected RectangularMask bodyMask;
        protected Camera camera;
        protected TileLayer charLayer;
        protected bool completelyFaded;
        protected RectMaskInfo crawlMaskInfo;
        protected float deadTime;
        protected int deathAnim;
        protected bool explodeThrow;
        protected bool faceRight;
        protected float fade;
        protected float fadeSpeed;
        protected int fallDownAnim;
        protected bool fallenDown;
        /// <summary>
        /// Sideways drift given to a character that steps off a ledge.
        /// </summary>
        protected float fallSpeed;
        protected bool hasFaded;
        protected float health;
        protected bool ignoreGravity;
        protected float invinCounter;
        protected float invinTime;
        protected bool invulnerable;
        protected bool isActive;
        protected bool isDead;
        protected bool isFrozen;
        protected bool isHero;
        protected bool isSpawnDeath;
        protected CounterVariable jumping;
        protected float jumpSpeed;
        protected float leapSpeed;
        protected Vector2 leftDir;
        protected int level;
        protected float maxHealth;
        /// <summary>
        /// The fastest the character is carried sideways by a leap.
        /// </summary>
        protected float maxSpeedX;
        protected string name;
        protected ObjectLayer objectLayer;
        protected ObjectLayer owner;
        protected Vector2 rightDir;
        protected float runningSpeed;
        protected SceneManager sceneManager;
        protected RectMaskInfo standardMaskInfo;
        protected bool standingUp;
        protected int standUpAnim;
        protected List<int> states;
        protected int takeDamageAnim;
        protected bool takingDamage;
        protected float takingDamageCounter;
        protected int takingDamageLimit;
        protected Terrain terrain;
        protected TileLayer thisCharLayer;
        protected bool thrownBack;
        protected float thrownBackAccel;
        protected float thrownBackStart;
        public float timeDelta;
        protected bool useFire;

        bool jumpHoldsMask;
        bool dying;
        float throwSpeed;
        float freezeCounter;
        IGiver lastGiver;
        Vehicle vehicle;
        Vector2 vehicleOffset;
        float dropCounter;
        readonly List<Drop> drops = new List<Drop>();

        /// <summary>
        /// A drop of blood or a spark: a small coloured tile flying under gravity for a while.
        /// </summary>
        class Drop
        {
            public Tile Tile;
            public Vector2 Speed;
            public float Life;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The body mask; rectMask and bodyMask are the same mask.
        /// </summary>
        protected RectangularMask rectMask { get { return bodyMask; } }

        public override RectangularMask BodyMask { get { return bodyMask; } }

        /// <summary>
        /// Where the body is (its top-left corner): moving the character moves its body and its
        /// picture (also while it sleeps), and the terrain moving the body moves the character.
        /// The picture is drawn at Pos less the body's deviation.
        /// </summary>
        public override Vector2 Pos
        {
            get { return bodyMask != null ? bodyMask.Pos : base.Pos; }
            set
            {
                base.Pos = value;
                if (bodyMask != null)
                {
                    bodyMask.Pos = value;
                    UpdateMaskPos();
                }
            }
        }

        public bool AttachedToVehicle { get { return vehicle != null; } }
        public CollisionInfo Collision { get { return bodyMask.Collisions; } }
        public override bool FaceRight { get { return tile != null ? tile.CurAnim % 2 == 1 : faceRight; } }
        public override bool IsDead { get { return isDead; } }
        public float Health { get { return health; } }
        public float MaxHealth { get { return maxHealth; } }
        public bool Invulnerable { get { return invulnerable; } }
        public bool IsDown { get { return fallenDown; } }
        public bool IsHero { get { return isHero; } }
        public bool IsTakingDamage { get { return takingDamage; } }
        public bool IsThrownBack { get { return thrownBack; } }
        public bool OnGround { get { return Collision.Bottom; } }
        public int PowerLevel { get { return level; } }
        public RectangleF MainRect { get { return bodyMask.MainRect; } }
        public SceneManager SceneManager { get { return sceneManager; } }
        public List<int> States { get { return states; } }
        public Terrain Terrain { get { return terrain; } }
        public Vector2 WalkDir { get; private set; }

        public float LeapSpeed
        {
            get { return leapSpeed; }
            set { leapSpeed = value; }
        }

        /// <summary>
        /// Extra gravity on the body, in place of the terrain's while above zero.
        /// </summary>
        public float Gravity
        {
            get { return bodyMask.TerrainObject.Gravity; }
            set { bodyMask.TerrainObject.Gravity = value; }
        }

        /// <summary>
        /// Keeps the character out of falls and its body out of the terrain's gravity.
        /// </summary>
        public bool IgnoreGravity
        {
            get { return ignoreGravity; }
            set
            {
                ignoreGravity = value;
                MaskIgnoreGravity = value;
            }
        }

        public bool MaskIgnoreGravity
        {
            get { return bodyMask.TerrainObject.IgnoreGravity; }
            set { bodyMask.TerrainObject.IgnoreGravity = value; }
        }

        /// <summary>
        /// The character's own active flag, kept in step with the entity's.
        /// </summary>
        public new bool IsActive
        {
            get { return isActive; }
            set { isActive = base.IsActive = value; }
        }

        /// <summary>
        /// How long a freeze holds the character; zero makes it immune.
        /// </summary>
        protected virtual float iceResistance { get { return 0; } }

        /// <summary>
        /// Dead and faded out: the layer can let the character go.
        /// </summary>
        public virtual bool totallyDestroyed { get { return completelyFaded && isDead; } }

        public override bool isAirborne { get { return states.Contains(State.Jump) || states.Contains(falling); } }

        #endregion

        /// <summary>
        /// A character on objectLayer, drawn on its tile layer and standing in its terrain. It
        /// starts active; whoever places an enemy asleep says so. The subclass makes the tile and
        /// body mask.
        /// </summary>
        public BipedalCharacter(ObjectLayer objectLayer, int maximumHealth)
        {
            ObjectLayer = this.objectLayer = owner = objectLayer;
            sceneManager = objectLayer.SceneManager;
            camera = objectLayer.LayerCamera;
            charLayer = thisCharLayer = objectLayer.TileLayer;
            terrain = objectLayer.Terrain;
            health = maxHealth = maximumHealth;
            name = GetType().Name;
            states = new List<int>();
            jumping = new CounterVariable();
            IsActive = true;
            fade = 255;
            fadeSpeed = 2.5f;
            fallDownAnim = -1;
            takingDamageLimit = 10;
            thrownBackStart = 3f;
            thrownBackAccel = 0.2f;
            maxSpeedX = 8f;
            leftDir = rightDir = Vector2.UnitX;
            WalkDir = Vector2.UnitX;
        }

        #region Update

        public override void Update()
        {
            timeDelta = objectLayer.TimeDelta;
            base.IsActive = isActive;
            if (!isDead)
            {
                dying = false;
            }
            faceRight = FaceRight;
            if (jumpHoldsMask && !states.Contains(State.Jump))
            {
                MaskIgnoreGravity = jumpHoldsMask = false;
            }
            if (isDead)
            {
                HandleDeath();
            }
            else
            {
                HandleFreeze();
                FindTerrainDir();
                HandleInvulnerability();
                HandleDamage();
                HandleJump();
                if (states.Contains(falling))
                {
                    if (Collision.Bottom)
                    {
                        EndFall();
                    }
                }
                else if (!ignoreGravity && !states.Contains(State.Jump) && !Collision.Bottom)
                {
                    SetFall();
                }
                HandleFall();
                if (vehicle != null)
                {
                    Pos = vehicle.Pos + vehicleOffset;
                }
            }
            UpdateMaskPos();
            UpdateDrops();
        }

        /// <summary>
        /// Draws the tile over the body: the picture's top-left corner at Pos less the deviation,
        /// whatever its origin (the point it rolls about).
        /// </summary>
        protected virtual void UpdateMaskPos()
        {
            if (tile != null)
            {
                tile.Pos = new Vector2(tile.Origin.X, tile.Origin.Y) - bodyMask.Deviation;
                tile.Transform = Matrix.CreateTranslation(bodyMask.Pos.X, bodyMask.Pos.Y, 0);
            }
        }

        /// <summary>
        /// Directions along the ground for walking left and right (both point right).
        /// </summary>
        protected virtual void FindTerrainDir()
        {
            leftDir = rightDir = WalkDir = Vector2.UnitX;
        }

        /// <summary>
        /// Puts the tile back on the object layer's current tile layer, on top.
        /// </summary>
        public virtual void ResetToLayer()
        {
            charLayer.RemoveTile(tile);
            charLayer = thisCharLayer = objectLayer.TileLayer;
            charLayer.AddTile(tile);
        }

        /// <summary>
        /// Makes the odd (right) clip of each pair from anim on a mirror of the even one, or the
        /// even from the odd where the even is the empty one, shifting the mirror by dev.
        /// </summary>
        public virtual void SetMirrorFrames(Vector2 dev, int lastAnim)
        {
            for (int i = lastAnim - lastAnim % 2; i + 1 < tile.Animations.Count; i += 2)
            {
                FrameAnimation left = tile.Animations[i];
                FrameAnimation right = tile.Animations[i + 1];
                if (right.Frames.Count == 0 && left.Frames.Count > 0)
                {
                    FrameAnimation.SetMirrorAnimation(left, right);
                    right.AddDeviation(dev);
                }
                else if (left.Frames.Count == 0 && right.Frames.Count > 0)
                {
                    FrameAnimation.SetMirrorAnimation(right, left);
                    left.AddDeviation(dev);
                }
            }
        }

        public virtual void SetMirrorFrames(Vector2 dev)
        {
            SetMirrorFrames(dev, 0);
        }

        /// <summary>
        /// Switches to clip anim in the current facing at the frame the current clip is on.
        /// </summary>
        public virtual void SetCorrespondingAnim(int anim)
        {
            int frame = tile.CurrentAnimation.CurFrame;
            SetAnimation(anim);
            if (frame < tile.CurrentAnimation.NumFrames)
            {
                tile.CurrentAnimation.CurFrame = frame;
            }
        }

        /// <summary>
        /// Reads the tuning a subclass has loaded: stepping off a ledge drifts at running speed.
        /// </summary>
        public virtual void SetVariables()
        {
            fallSpeed = runningSpeed;
        }

        /// <summary>
        /// Enemies collide as enemies; a hero keeps the category it set.
        /// </summary>
        protected virtual void SetMaskCat()
        {
            if (!isHero)
            {
                bodyMask.TerrainObject.CollisionCategory = CollisionCategory.Enemy;
            }
        }

        public virtual bool IsColliding(RectangleF check)
        {
            return RectangleF.IsCollision(MainRect, check);
        }

        public virtual void AttachVehicle(Vehicle vehicle, Vector2 p1)
        {
            this.vehicle = vehicle;
            vehicleOffset = p1;
        }

        /// <summary>
        /// Rides vehicle at the character's own seat offset.
        /// </summary>
        public virtual void AttachToVehicle(Vehicle vehicle)
        {
            AttachVehicle(vehicle, Vector2.Zero);
        }

        #endregion

        #region Jumping, falling, crawling

        public virtual void StartJump()
        {
            states.Remove(falling);
            if (!states.Contains(State.Jump))
            {
                states.Add(State.Jump);
            }
            jumpSpeed = jumping.TargetSpeed;
            // The jump carries the body itself, so the terrain's gravity waits until it ends.
            MaskIgnoreGravity = jumpHoldsMask = true;
        }

        /// <summary>
        /// Rises at jumpSpeed, slowed by the jump's step, until the peak or a ceiling turns the
        /// jump into a fall.
        /// </summary>
        protected virtual void HandleJump()
        {
            if (!states.Contains(State.Jump))
            {
                return;
            }
            jumpSpeed -= jumping.Accel * timeDelta;
            PosX += MathHelper.Clamp(leapSpeed, -maxSpeedX, maxSpeedX) * timeDelta;
            PosY -= jumpSpeed * timeDelta;
            if (jumpSpeed < 0 || Collision.Top)
            {
                states.Remove(State.Jump);
                SetFall();
            }
        }

        protected virtual void SetFall()
        {
            states.Remove(State.Jump);
            if (!states.Contains(falling))
            {
                states.Add(falling);
            }
            MaskIgnoreGravity = jumpHoldsMask = false;
        }

        protected virtual void HandleFall()
        {
            if (states.Contains(falling))
            {
                PosX += MathHelper.Clamp(leapSpeed, -maxSpeedX, maxSpeedX) * timeDelta;
            }
        }

        /// <summary>
        /// Lands: the fall and its sideways speed and extra gravity end. False if not falling.
        /// </summary>
        protected virtual bool EndFall()
        {
            if (!states.Remove(falling))
            {
                return false;
            }
            leapSpeed = 0f;
            Gravity = 0f;
            return true;
        }

        public virtual void ResetFromCrawl()
        {
            if (states.Remove(crawl))
            {
                rectMask.SetMaskInfo(standardMaskInfo, true);
            }
        }

        #endregion

        #region Damage

        public override bool TakeDamage(IGiver giver, float damage, bool stun)
        {
            if (isDead || invulnerable)
            {
                return false;
            }
            Hurt(giver, damage);
            return true;
        }

        public override void ForceTakeDamage(IGiver giver, float damage, bool stun)
        {
            if (!isDead)
            {
                Hurt(giver, damage);
            }
        }

        /// <summary>
        /// Takes damage off health: at zero the character is destroyed; otherwise it is
        /// invulnerable for invinTime and flinches, unless frozen.
        /// </summary>
        void Hurt(IGiver giver, float damage)
        {
            lastGiver = giver;
            health -= damage;
            PlayDamageSound();
            DamageBlood();
            if (health <= 0)
            {
                Destroy();
                return;
            }
            invulnerable = true;
            invinCounter = 0f;
            if (isFrozen)
            {
                return;
            }
            takingDamage = true;
            takingDamageCounter = 0f;
            SetTakeDamageAnim();
        }

        /// <summary>
        /// Characters make no sound when hit unless they say so.
        /// </summary>
        protected virtual void PlayDamageSound()
        {
        }

        protected virtual void DamageBlood()
        {
            LaunchBlood(3f, CentrePos);
        }

        protected virtual void SetTakeDamageAnim()
        {
            SetAnimation(takeDamageAnim);
        }

        protected virtual void RecoverFromDamage()
        {
            takingDamage = false;
            takingDamageCounter = 0f;
        }

        /// <summary>
        /// Throws the character away from whatever last hit it (backwards if nothing did).
        /// </summary>
        public virtual void ThrowBack()
        {
            float away = lastGiver != null ? Math.Sign(CentrePos.X - lastGiver.MainRect.Centre.X) : 0;
            if (away == 0)
            {
                away = FaceRight ? -1 : 1;
            }
            thrownBack = true;
            throwSpeed = away * thrownBackStart;
        }

        public virtual void SetStandUp()
        {
            fallenDown = false;
            standingUp = true;
            SetAnimation(standUpAnim);
        }

        /// <summary>
        /// A throw slows to a stop and, on the ground, knocks the character down if it has a
        /// fall-down clip; down, it stands up when the clip ends; a plain flinch lasts
        /// takingDamageLimit.
        /// </summary>
        void HandleDamage()
        {
            if (thrownBack)
            {
                PosX += throwSpeed * timeDelta;
                float slow = thrownBackAccel * timeDelta;
                throwSpeed = Math.Abs(throwSpeed) <= slow ? 0f : throwSpeed - Math.Sign(throwSpeed) * slow;
                if (throwSpeed == 0f && OnGround)
                {
                    thrownBack = false;
                    if (fallDownAnim >= 0)
                    {
                        fallenDown = true;
                        SetAnimation(fallDownAnim);
                    }
                }
            }
            else if (fallenDown)
            {
                if (tile == null || tile.CurrentAnimation.Finished)
                {
                    SetStandUp();
                }
            }
            else if (standingUp)
            {
                if (tile == null || tile.CurrentAnimation.Finished)
                {
                    standingUp = false;
                    RecoverFromDamage();
                }
            }
            else if (takingDamage)
            {
                takingDamageCounter += timeDelta;
                if (takingDamageCounter >= takingDamageLimit)
                {
                    RecoverFromDamage();
                }
            }
        }

        /// <summary>
        /// Blinks the tile until the invulnerability window is over.
        /// </summary>
        protected virtual void HandleInvulnerability()
        {
            if (!invulnerable)
            {
                return;
            }
            invinCounter += timeDelta;
            bool over = invinCounter >= invinTime;
            if (over)
            {
                invulnerable = false;
                invinCounter = 0f;
            }
            if (tile != null)
            {
                tile.SetAlpha(over || (int)(invinCounter / 4) % 2 == 0 ? (byte)255 : (byte)96);
            }
        }

        /// <summary>
        /// Freezes the character for iceResistance; an immune one (zero) is not frozen.
        /// </summary>
        protected virtual void SetFreeze()
        {
            if (iceResistance > 0)
            {
                isFrozen = true;
                freezeCounter = iceResistance;
            }
        }

        /// <summary>
        /// Enemies freeze while the layer freezes them and thaw iceResistance after.
        /// </summary>
        void HandleFreeze()
        {
            if (!isHero && objectLayer.FreezeEnemy)
            {
                SetFreeze();
            }
            if (isFrozen)
            {
                freezeCounter -= timeDelta;
                isFrozen = freezeCounter > 0;
            }
        }

        #endregion

        #region Death

        /// <summary>
        /// Kills the character: no health, the death clip.
        /// </summary>
        public virtual void Destroy()
        {
            health = 0f;
            isDead = true;
            takingDamage = thrownBack = fallenDown = standingUp = false;
            SetDeathAnimation();
        }

        protected virtual void SetDeathAnimation()
        {
            SetAnimation(deathAnim);
        }

        /// <summary>
        /// Runs while dead: fades the body out from where it lies.
        /// </summary>
        protected virtual void HandleDeath()
        {
            if (isDead)
            {
                Die(new Vector2(CentrePos.X, bodyMask.BottomLeftPos.Y), bodyMask.Dimensions / 2);
            }
        }

        /// <summary>
        /// One step of the death fade. The first step clears the states and takes the body out
        /// of the terrain. rand is how far from dev the fire of the fade may start.
        /// </summary>
        public virtual void Die(Vector2 dev, Vector2 rand)
        {
            if (!dying)
            {
                dying = true;
                states.Clear();
                terrain.RemoveCollisionObject(bodyMask.TerrainObject);
                hasFaded = false;
                fade = 255f;
            }
            fade = Math.Max(0f, fade - fadeSpeed * timeDelta);
            if (tile != null)
            {
                if (useFire && !hasFaded)
                {
                    Vector2 at = dev + new Vector2(RandomBetween(-rand.X, rand.X), -RandomBetween(0, rand.Y * 2));
                    LaunchDrops(0.5f, at, new Vector4(-0.5f, 0.5f, -2f, -0.5f), 2f, Color.OrangeRed);
                }
                DeathFade(tile, rand);
            }
        }

        /// <summary>
        /// Fades tile in two passes: the colour darkens to black, then the black fades out. Fire
        /// rises from the body during the first pass when the character burns.
        /// </summary>
        protected virtual void DeathFade(Tile tile, Vector2 rand)
        {
            DeathFadeNoFire(tile, rand);
        }

        public virtual void DeathFadeNoFire(Tile rearShield, Vector2 rand)
        {
            byte c = (byte)fade;
            if (hasFaded)
            {
                rearShield.SetVertColour(-1, new Color(0, 0, 0, (int)c));
                if (c == 0 && !completelyFaded)
                {
                    CompletelyFaded();
                }
                return;
            }
            rearShield.SetVertColour(-1, new Color(c, c, c));
            if (fade - 2.5f <= 0)
            {
                rearShield.SetVertColour(-1, Color.Black);
                OnInitialFade();
            }
        }

        /// <summary>
        /// The body has gone black: the fade starts again on its alpha.
        /// </summary>
        protected virtual void OnInitialFade()
        {
            hasFaded = true;
            fade = 255f;
        }

        /// <summary>
        /// The fade is over: the layer lets go of anything but a hero, whose body goes back into
        /// the terrain for its revival.
        /// </summary>
        protected virtual void CompletelyFaded()
        {
            completelyFaded = true;
            if (isHero && !terrain.CollisionObjects.Contains(bodyMask.TerrainObject))
            {
                terrain.AddCollisionObject(bodyMask.TerrainObject);
            }
        }

        /// <summary>
        /// Takes the tile, body and drops off the layer and terrain.
        /// </summary>
        public virtual void Dispose()
        {
            if (tile != null)
            {
                charLayer.RemoveTile(tile);
            }
            terrain.RemoveCollisionObject(bodyMask.TerrainObject);
            foreach (Drop drop in drops)
            {
                charLayer.RemoveTile(drop.Tile);
            }
            drops.Clear();
        }

        #endregion

        #region Blood

        public virtual void LaunchBlood(float amount, Vector2 pos)
        {
            LaunchBlood(amount, pos, -2f, 2f, -4f, -1f, 1f);
        }

        /// <summary>
        /// Sprays amount drops of blood from pos (fractions add up over calls), each with a speed
        /// between the given bounds, scale times the normal size.
        /// </summary>
        public virtual void LaunchBlood(float amount, Vector2 pos, float minX, float maxX, float minY, float maxY, float scale)
        {
            LaunchDrops(amount, pos, new Vector4(minX, maxX, minY, maxY), scale, Color.DarkRed);
        }

        void LaunchDrops(float amount, Vector2 pos, Vector4 speeds, float scale, Color colour)
        {
            for (dropCounter += amount; dropCounter >= 1f; dropCounter--)
            {
                Tile t = new Tile(charLayer, MediaManager.WhiteTexture, new Rectangle(0, 0, 1, 1), pos, Vector3.Zero, new Vector2(2f * scale), Vector3.Zero, false, false);
                t.SetVertColour(-1, colour);
                charLayer.AddTile(t);
                drops.Add(new Drop { Tile = t, Speed = new Vector2(RandomBetween(speeds.X, speeds.Y), RandomBetween(speeds.Z, speeds.W)), Life = 40f });
            }
        }

        void UpdateDrops()
        {
            for (int i = drops.Count - 1; i >= 0; i--)
            {
                Drop drop = drops[i];
                drop.Speed.Y += 0.2f * timeDelta;
                drop.Tile.Pos += drop.Speed * timeDelta;
                drop.Life -= timeDelta;
                if (drop.Life <= 0)
                {
                    charLayer.RemoveTile(drop.Tile);
                    drops.RemoveAt(i);
                }
            }
        }

        static float RandomBetween(float min, float max)
        {
            return min + (max - min) * (float)random.NextDouble();
        }

        #endregion
    }
}
