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
    public class SyncedWeapon : Weapon
    {
        protected SyncedWeapon()
        {
        }
        public SyncedWeapon(BasicHero ownerCharacter)
        {
        }
        protected int[] attackAnims;
        protected int curAttackAnim;
        protected Vector2 dev;
        protected bool hurtWithCurrentAnim;
        protected int lastFrame;
        protected RectangleTerrain mask;
        protected float strength;
        protected Tile tile;
        public int AttackAnim { get; set; }
        public Camera Camera { get; set; }
        public virtual bool CanFinishAttack { get; set; }
        public bool InFinishingAttack { get; set; }
        public ObjectLayer ObjectLayer { get; set; }
        public SceneManager SceneManager { get; set; }
        public Terrain Terrain { get; set; }
        public Tile Tile { get; set; }
        protected virtual void CheckCollision()
        {
        }
        protected virtual float FindFinalStrength()
        {
            return default;
        }
        public virtual void SetAttack(int attack)
        {
        }
        public virtual void SetDamage(BipedalCharacter enemy, Vector2 dev)
        {
        }
        public virtual void SetDamage(BipedalCharacter enemy, Vector2 pos, bool flag)
        {
        }
        protected virtual void UpdateMask()
        {
        }
        public virtual void UpdateTile()
        {
        }
    }
}
