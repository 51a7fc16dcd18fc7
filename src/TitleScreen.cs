/*
 * Title overlay placed on the game screen's object layer: a grey white-texture tile scaled to 384
 * by 256 and a looping, post-processed heart actor. Update only refreshes the layer camera with a
 * zero argument. Remove disposes the heart layer and detaches the tile once play starts.
 */
#region Using Statements

using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Invasion
{
    class TitleScreen
    {
        #region Declarations

        private TweenActor heart;

        private Tile white;

        private TileLayer layer;

        private GameScreen owner;
        /// <summary>
        /// These properties read through the owner each time, so they follow whatever object layer
        /// the owner currently holds.
        /// </summary>
        private ObjectLayer objectLayer
        {
            get { return owner.ObjectLayer; }
        }
        private SceneManager sceneManager
        {
            get { return objectLayer.SceneManager; }
        }
        private Camera cam
        {
            get { return objectLayer.LayerCamera; }
        }

        #endregion

        #region Initialization

        public TitleScreen(GameScreen ownerGame)
        {
            owner = ownerGame;

            #region add in our swooshy whitness


            white = new Tile(objectLayer.TileLayer);
            white.Texture = MediaManager.WhiteTexture;

            white.Dimensions = new Vector2(32);
            // A 32-unit tile scaled by 12 and 8 covers 384 by 256.
            white.Scale = new Vector2(12, 8);
            white.SetVertColour(-1, new Color(180, 180, 180));
            objectLayer.TileLayer.AddTile(white);


            #endregion

            #region add heart

            heart = new TweenActor(sceneManager, Vector3.Zero,
                objectLayer.LayerCamera, 1, "Heart");

            heart.Import(WimbledonGlobal.GetRootNode(
                StringHelper.Home + "Characters\\Hero\\heart.xml"));

            heart.PostProcessable = true;

            heart.Scale = new Vector2(0.5f);
            heart.CurrentAnim.Loop = true;
            // Plays the heart animation three times faster.
            heart.TimeMultiplier = 3;

            heart.Depth = 2;

            sceneManager.AddLayer(heart);


            #endregion




        }

        #endregion

        #region Update

        public void Update()
        {
            objectLayer.LayerCamera.Update(0);
        }

        /// <summary>
        /// Takes the heart and the white tile away once play starts.
        /// </summary>
        public void Remove()
        {
            sceneManager.RemoveAndDisposeLayer(heart);
            objectLayer.TileLayer.RemoveTile(white);
        }

        #endregion

    }
}
