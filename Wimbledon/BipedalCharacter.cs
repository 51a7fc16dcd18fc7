using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Wimbledon
{
    public class BipedalCharacter : FrameCharacter, IGiver
    {
        protected BipedalCharacter()
        {
        }
        public BipedalCharacter(ObjectLayer objectLayer, int maximumHealth)
        {
        }
        protected const int crawl = 1;
        protected const int falling = 2;
        protected const int flip = 3;
        protected const int running = 4;
        protected const int wallSlide = 5;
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
        protected float maxSpeedX;
        protected string name;
        protected ObjectLayer objectLayer;
        protected ObjectLayer owner;
        protected RectangularMask rectMask;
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
        public bool AttachedToVehicle { get; set; }
        public CollisionInfo Collision { get; set; }
        public float Gravity { get; set; }
        public float Health { get; set; }
        protected virtual float iceResistance { get; set; }
        public bool IgnoreGravity { get; set; }
        public bool Invulnerable { get; set; }
        public bool IsDown { get; set; }
        public bool IsHero { get; set; }
        public bool IsTakingDamage { get; set; }
        public bool IsThrownBack { get; set; }
        public float LeapSpeed { get; set; }
        public RectangleF MainRect { get; set; }
        public bool MaskIgnoreGravity { get; set; }
        public float MaxHealth { get; set; }
        public bool OnGround { get; set; }
        public int PowerLevel { get; set; }
        public SceneManager SceneManager { get; set; }
        public List<int> States { get; set; }
        public Terrain Terrain { get; set; }
        public virtual bool totallyDestroyed { get; set; }
        public Vector2 WalkDir { get; set; }
        public virtual void AttachToVehicle(Vehicle vehicle)
        {
        }
        public virtual void AttachVehicle(Vehicle vehicle, Vector2 p1)
        {
        }
        protected virtual void CompletelyFaded()
        {
        }
        protected virtual void DamageBlood()
        {
        }
        protected virtual void DeathFade(Tile tile, Vector2 rand)
        {
        }
        public virtual void DeathFadeNoFire(Tile rearShield, Vector2 rand)
        {
        }
        public virtual void Destroy()
        {
        }
        public virtual void Die(Vector2 dev, Vector2 rand)
        {
        }
        public virtual void Dispose()
        {
        }
        protected virtual bool EndFall()
        {
            return default;
        }
        protected virtual void FindTerrainDir()
        {
        }
        protected virtual void HandleDeath()
        {
        }
        protected virtual void HandleFall()
        {
        }
        protected virtual void HandleInvulnerability()
        {
        }
        protected virtual void HandleJump()
        {
        }
        public virtual bool IsColliding(RectangleF check)
        {
            return default;
        }
        public virtual void LaunchBlood(float amount, Vector2 pos)
        {
        }
        public virtual void LaunchBlood(float amount, Vector2 pos, float minX, float maxX, float minY, float maxY, float scale)
        {
        }
        protected virtual void OnInitialFade()
        {
        }
        protected virtual void PlayDamageSound()
        {
        }
        protected virtual void RecoverFromDamage()
        {
        }
        public virtual void ResetFromCrawl()
        {
        }
        public virtual void ResetToLayer()
        {
        }
        public virtual void SetCorrespondingAnim(int anim)
        {
        }
        protected virtual void SetDeathAnimation()
        {
        }
        protected virtual void SetFall()
        {
        }
        protected virtual void SetFreeze()
        {
        }
        protected virtual void SetMaskCat()
        {
        }
        public virtual void SetMirrorFrames(Vector2 dev)
        {
        }
        public virtual void SetMirrorFrames(Vector2 dev, int lastAnim)
        {
        }
        public virtual void SetStandUp()
        {
        }
        protected virtual void SetTakeDamageAnim()
        {
        }
        public virtual void SetVariables()
        {
        }
        public virtual void StartJump()
        {
        }
        public virtual void ThrowBack()
        {
        }
        protected virtual void UpdateMaskPos()
        {
        }
        public enum CharacterAnims
        {
            Stand,
            StandToBlastUp,
            Jump,
            JumpToStandToBlastUp,
            JumpPeak,
            JumpPeakToStandToBlastUp,
            Run,
            RunToShootForward,
            Crouch,
            CrouchToShootForward,
            RunShootForward,
            BlastUp,
            RunToBlastUp,
        }
        public class HeroStates
        {
            protected HeroStates()
            {
            }
            public const int Climbing = 1;
        }
        public enum RetardAnims
        {
            Fall,
        }
    }
}
