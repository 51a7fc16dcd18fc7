using Wimbledon;
using Microsoft.Xna.Framework;

namespace Invasion
{
    /// <summary>
    /// A version of an Explosion that can store multiple tiles.
    /// This class is not meant to be generic - it is one that is
    /// specifically created for the cycle-crash sequence.
    /// </summary>
    /// <remarks>
    /// You should be able to generalize the code, and fit it into Explosion,
    /// but the Artwork doesn't take the same stance, in that it uses multiple
    /// tiles - not one sprite for an explosion. 
    /// </remarks>
    public class BikeExplosion
    {
        public Tile[] Tiles
        {
            get { return tiles; }
        }

        private Tile[] tiles;
        protected VectorRect[] limbSpeeds; // This is used to make limbs rotate/fly off into the wind
        private Tile owner;



        protected bool isActive;
        protected bool isBig;

        protected Map map;
        protected ObjectLayer objectLayer;
        

        public BikeExplosion(ObjectLayer objLayer, Map ownerMap, Tile ownerCharacter)
        {
            objectLayer = objLayer;
            map = ownerMap;
            owner = ownerCharacter;
            isActive = false;

            CreateTiles();
            FindOrigins();
        }

        public void MakeVisible(bool value)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Visible = value;
            }
        }

        public void MakePos(Vector2 value)
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                tiles[i].Pos = value;
            }
        }

        protected void CreateTiles()
        {
            TileLayer layer = (TileLayer)map.FindLayer("CrashedCycle");
            // The tiles are shared with the "CrashedCycle" map layer, so changing visibility or
            // position here also changes that layer.
            tiles = new Tile[layer.Tiles.Count];
            for (int i = 0; i < layer.Tiles.Count; i++)
            {
                tiles[i] = layer.Tiles[i];
            }

            MakeVisible(false);
        }

        /// <summary>
        /// Find the center of each tile
        /// </summary>
        protected void FindOrigins()
        {
            for (int i = 0; i < tiles.Length; i++)
            {
                // Putting the origin at the centre makes each piece spin around its middle.
                tiles[i].Origin = new Vector3((tiles[i] as TexturedPrimitive).Dimensions / 2f, 0);
            }
        }

        protected void FindLimbSpeeds()
        {
            limbSpeeds = new VectorRect[tiles.Length];
            // Horizontal speed is a whole number in [-range, range] and vertical in [-ySpeed,
            // -ySpeed/2), so pieces always start moving upward.
            int range = (isBig ? 9 : 5);
            int ySpeed = (isBig ? 10 : 7);


            for (int i = 0; i < tiles.Length; i++)
            {
                limbSpeeds[i] = new VectorRect(Gus.NextInt(-range, range + 1), Gus.NextInt(-ySpeed, -ySpeed / 2), tiles[i]);
            }
        }

        public void Activate(bool isBigExplosion)
        {
            isBig = isBigExplosion;
            FindLimbSpeeds();
            isActive = true;
            MakeVisible(true);
            MakePos(owner.Pos + new Vector2(0, 4));
        }

        public void Update()
        {
            if (!isActive)
                return;

            for (int i = 0; i < limbSpeeds.Length; i++)
            {
                limbSpeeds[i].Y += 0.8f * objectLayer.TimeDelta;
                limbSpeeds[i].Update(objectLayer.Terrain);
                // Falling speed is capped at 8 per step.
                if (limbSpeeds[i].Y > 8) limbSpeeds[i].Y = 8;
            }

            float moveScale = objectLayer.TimeDelta * 2.6f;
            
            for (int c = 0; c < tiles.Length; c++)
            {
                tiles[c].Pos += limbSpeeds[c].Pos * moveScale;
            }

            // Spin uses 2.6 x 2.5 = 6.5 x TimeDelta times the horizontal speed, so pieces flying
            // faster sideways also spin faster.
            moveScale *= 2.5f;

            for (int c = 0; c < tiles.Length; c++)
            {
                tiles[c].Roll += limbSpeeds[c].X * moveScale;
            }
        }
    }
}
