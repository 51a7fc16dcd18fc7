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
    public class ObjectLayer : Layer
    {
        protected ObjectLayer()
        {
        }
        public int comboUnlocked;
        public TileLayer AdditiveLayer { get; set; }
        public bool BulletTime { get; set; }
        public List<Character> Characters { get; set; }
        public bool CinematicsOn { get; set; }
        public Map CurrentMap { get; set; }
        public bool FreezeEnemy { get; set; }
        public bool HeroControlLocked { get; set; }
        public List<Hero> Heroes { get; set; }
        public bool HerosDead { get; set; }
        public bool Is2Player { get; set; }
        public PickupLayer PickupLayer { get; set; }
        public PrimitiveLayer PrimitiveLayer { get; set; }
        public Vector2 SpawnPoint { get; set; }
        public bool SwitchingMap { get; set; }
        public Terrain Terrain { get; set; }
        public TileLayer TileLayer { get; set; }
        public virtual void AddCharacter(Character character)
        {
        }
        public virtual void DisableCinematics()
        {
        }
        public virtual float DistFromClosestHero(Vector2 pos, ref Vector2 dirFromHero, ref Hero hero)
        {
            return default;
        }
        public virtual void EnableBulletTime()
        {
        }
        public virtual void EnableCinematics()
        {
        }
        public virtual bool IsOutsideScreen(RectangleF rect)
        {
            return default;
        }
        public virtual void LockHeroControls()
        {
        }
        public virtual void SetCurrentMap(Vector2 spawn, string mapFile, bool flag)
        {
        }
        public virtual void SetHeroAtSpawn()
        {
        }
        public virtual void ShakeScreen(bool big)
        {
        }
        public virtual void UnlockHeroControls()
        {
        }
    }
}
