using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// The playing field: the characters (their tiles on TileLayer and AdditiveLayer), the terrain,
    /// the pickups and the current map. Each update runs the characters, then the terrain and the
    /// pickups, keeps the camera on the heroes while its LockedControls is set, and runs the map's
    /// events last, so a camera move an event makes holds for the frame it is made in. The game hands in its event interpreter and the assembly of its event classes.
    /// Times (bullet time, screen shake) are in frames of 1/60 s, the unit of TimeDelta.
    /// </summary>
    public class ObjectLayer : Layer
    {
        protected const float bulletTimeLength = 600;
        protected const float shakeLength = 20;
        protected const float bigShakeLength = 40;

        public int comboUnlocked;

        protected string nextMapFile;
        protected Vector2 nextSpawn;
        protected float bulletTimeCounter;
        protected float shakeCounter;
        protected int shakeSize;
        protected Vector2 shakeOffset;

        public ObjectLayer(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            Characters = new List<Character>();
            Heroes = new List<Hero>();
            Terrain = new Terrain();
            PickupLayer = new PickupLayer();
            TileLayer = new TileLayer(sceneManager, pos, camera, depth, name + "Tiles");
            AdditiveLayer = new TileLayer(sceneManager, pos, camera, depth + 1, name + "Additive");
            AdditiveLayer.BlendMode = Blend.One;
            PrimitiveLayer = new PrimitiveLayer(sceneManager, pos, camera, depth + 1, name + "Primitives");
            sceneManager.AddLayer(TileLayer);
            sceneManager.AddLayer(AdditiveLayer);
            sceneManager.AddLayer(PrimitiveLayer);
        }

        #region Properties

        public TileLayer AdditiveLayer { get; private set; }

        /// <summary>
        /// Enemies move at half speed while it lasts.
        /// </summary>
        public bool BulletTime { get; private set; }
        public List<Character> Characters { get; private set; }
        public bool CinematicsOn { get; private set; }
        public Map CurrentMap { get; private set; }

        /// <summary>
        /// The game's assembly, where the maps find their scripted event classes.
        /// </summary>
        public Assembly EventAssembly { get; set; }

        /// <summary>
        /// Turns the maps' props into events.
        /// </summary>
        public EventPropInterpreter EventInterpreter { get; set; }
        public bool FreezeEnemy { get; set; }
        public bool HeroControlLocked { get; private set; }
        public List<Hero> Heroes { get; private set; }

        public bool HerosDead
        {
            get { return Heroes.TrueForAll(hero => hero.IsDead); }
        }

        /// <summary>
        /// Set by the game for a two-player game.
        /// </summary>
        public bool Is2Player { get; set; }
        public PickupLayer PickupLayer { get; private set; }
        public PrimitiveLayer PrimitiveLayer { get; private set; }

        /// <summary>
        /// Where the heroes stand on the current map: the bottom of their masks.
        /// </summary>
        public Vector2 SpawnPoint { get; private set; }

        /// <summary>
        /// True from a map change request to the end of the update that makes the change.
        /// </summary>
        public bool SwitchingMap { get; private set; }
        public Terrain Terrain { get; private set; }
        public TileLayer TileLayer { get; private set; }

        #endregion

        /// <summary>
        /// A hero (a Hero) is also added to Heroes.
        /// </summary>
        public virtual void AddCharacter(Character character)
        {
            Characters.Add(character);
            if (character is Hero)
                Heroes.Add((Hero)character);
        }

        public override void Update()
        {
            if (nextMapFile != null)
                LoadNextMap();

            foreach (Character character in Characters.ToArray())
                character.Update();
            foreach (Character character in Characters.ToArray())
            {
                BipedalCharacter bipedal = character as BipedalCharacter;
                if (bipedal != null && bipedal.totallyDestroyed)
                {
                    Characters.Remove(character);
                    bipedal.Dispose();
                }
            }
            Terrain.Update(TimeDelta);
            PickupLayer.Update();
            UpdateCamera();
            if (CurrentMap != null)
                CurrentMap.Update(TimeDelta);

            if (BulletTime)
            {
                bulletTimeCounter -= TimeDelta;
                BulletTime = bulletTimeCounter > 0;
            }
            SwitchingMap = nextMapFile != null;
        }

        #region Maps

        /// <summary>
        /// Changes to the map in mapFile with the heroes at spawn. The change is made at the start
        /// of the next update (so an event of the old map can ask for it), or at once with loadNow.
        /// A file name without a folder is looked for beside the current map (first map: under
        /// Stages), and ".xml" is added when it has no extension. The old map is undone and every
        /// character that is not a hero disposed; the camera follows the heroes again, and is on
        /// them before the new map's events are made.
        /// </summary>
        public virtual void SetCurrentMap(Vector2 spawn, string mapFile, bool loadNow)
        {
            string file = WimbledonGlobal.NormalisePath(mapFile);
            if (!Path.IsPathRooted(file))
            {
                string folder = CurrentMap != null ? Path.GetDirectoryName(CurrentMap.File) : StringHelper.Home + "Stages";
                file = Path.Combine(folder, file);
            }
            if (!Path.HasExtension(file))
                file += ".xml";

            nextMapFile = file;
            nextSpawn = spawn;
            SwitchingMap = true;
            if (loadNow)
                LoadNextMap();
        }

        protected void LoadNextMap()
        {
            string file = nextMapFile;
            nextMapFile = null;
            if (CurrentMap != null)
                CurrentMap.Dispose();
            foreach (Character character in Characters.ToArray())
            {
                if (!(character is Hero))
                {
                    Characters.Remove(character);
                    BipedalCharacter bipedal = character as BipedalCharacter;
                    if (bipedal != null)
                        bipedal.Dispose();
                }
            }

            SpawnPoint = nextSpawn;
            SetHeroAtSpawn();
            LayerCamera.LockedControls = true;
            CurrentMap = new Map(this, file);
            UpdateCamera();
            CurrentMap.StartEvents();
        }

        /// <summary>
        /// Puts every hero with the bottom of its mask on the spawn point, not falling.
        /// </summary>
        public virtual void SetHeroAtSpawn()
        {
            foreach (Hero hero in Heroes)
            {
                RectangularMask mask = hero.Character.BodyMask;
                mask.Pos = SpawnPoint - new Vector2(0, mask.Dimensions.Y);
                hero.Character.Pos = mask.Pos;
                mask.TerrainObject.fallSpeed = 0;
                mask.TerrainObject.lastRect = mask.MainRect;
            }
        }

        #endregion

        #region Heroes

        /// <summary>
        /// The distance from pos to the centre of the closest hero (float.MaxValue with no
        /// heroes); dirFromHero is the way from pos to that hero.
        /// </summary>
        public virtual float DistFromClosestHero(Vector2 pos, ref Vector2 dirFromHero, ref Hero hero)
        {
            float closest = float.MaxValue;
            foreach (Hero candidate in Heroes)
            {
                Vector2 dir = candidate.Character.CentrePos - pos;
                if (dir.Length() < closest)
                {
                    closest = dir.Length();
                    dirFromHero = dir;
                    hero = candidate;
                }
            }
            return closest;
        }

        public virtual void LockHeroControls()
        {
            HeroControlLocked = true;
        }

        public virtual void UnlockHeroControls()
        {
            HeroControlLocked = false;
        }

        #endregion

        #region Camera and effects

        /// <summary>
        /// True when the rectangle lies wholly outside the camera's view.
        /// </summary>
        public virtual bool IsOutsideScreen(RectangleF rect)
        {
            return !RectangleF.IsCollision(rect, LayerCamera.Rect);
        }

        /// <summary>
        /// Centres the camera on the heroes, within the map's MinPoint and MaxPoint, while its
        /// LockedControls is set, and shakes it while a shake lasts.
        /// </summary>
        protected void UpdateCamera()
        {
            Camera view = LayerCamera;
            Vector2 pos = new Vector2(view.PosX, view.PosY) - shakeOffset;
            if (view.LockedControls && CurrentMap != null && Heroes.Count > 0)
            {
                Vector2 centre = Vector2.Zero;
                foreach (Hero hero in Heroes)
                    centre += hero.Character.CentrePos / Heroes.Count;
                pos = Vector2.Clamp(centre, CurrentMap.MinPoint, CurrentMap.MaxPoint);
            }

            shakeOffset = Vector2.Zero;
            if (shakeCounter > 0)
            {
                shakeCounter -= TimeDelta;
                shakeOffset = new Vector2(Gus.NextInt(-shakeSize, shakeSize + 1), Gus.NextInt(-shakeSize, shakeSize + 1));
            }
            view.PosX = pos.X + shakeOffset.X;
            view.PosY = pos.Y + shakeOffset.Y;
        }

        public virtual void ShakeScreen(bool big)
        {
            shakeCounter = big ? bigShakeLength : shakeLength;
            shakeSize = big ? 8 : 3;
        }

        public virtual void EnableBulletTime()
        {
            BulletTime = true;
            bulletTimeCounter = bulletTimeLength;
        }

        public virtual void EnableCinematics()
        {
            CinematicsOn = true;
        }

        public virtual void DisableCinematics()
        {
            CinematicsOn = false;
        }

        #endregion
    }
}
