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
    public class EnemyAI
    {
        protected EnemyAI()
        {
        }
        public EnemyAI(BipedalEnemy ownerCharacter, string variablePath)
        {
        }
        public const int bikeBossDeadState_bikeSpeedUp = 1;
        protected Camera camera;
        protected BipedalEnemy character;
        protected Vector2 dirFromHero;
        protected float distFromHero;
        protected string name;
        protected ObjectLayer objectLayer;
        protected RectangularMask rectMask;
        protected SceneManager sceneManager;
        protected int state;
        protected Terrain terrain;
        protected Tile tile;
        protected float timeDelta;
        protected string varPath;
        protected bool walkCheck;
        protected RectangleF walkCheckMask;
        public virtual bool CanFlinch { get; set; }
        public bool FaceRight { get; set; }
        public Vector2 Pos { get; set; }
        public float PosX { get; set; }
        public float PosY { get; set; }
        public int State { get; set; }
        public Vector2 WalkDir { get; set; }
        public virtual bool CanCompletelyFade()
        {
            return default;
        }
        public virtual bool CheckCanTakeDamage()
        {
            return default;
        }
        protected virtual void CheckWalkLedge()
        {
        }
        public virtual BipedalCharacter ClosestHero()
        {
            return default;
        }
        public virtual void DisableEffects()
        {
        }
        public virtual void Dispose()
        {
        }
        public virtual void IndependentUpdate()
        {
        }
        public virtual void ResetAI()
        {
        }
        public virtual void SetActive()
        {
        }
        public virtual void SetVariables()
        {
        }
        public virtual void Update()
        {
        }
    }
}
