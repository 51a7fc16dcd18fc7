using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Wimbledon
{
    /// <summary>
    /// A tile that is one part of a TweenActor. Its joint (the origin) sits at Pos in its parent
    /// limb's joint space, or in the actor's space for a limb with no parent; the actor's
    /// animation adds an offset, a turn and a scale on top of the limb's own Pos, Roll and Scale.
    /// </summary>
    public class Limb : Tile
    {
        #region Declarations

        private readonly TweenActor actor;

        internal Vector2 tweenPos;
        internal float tweenRoll;
        internal Vector2 tweenScale = Vector2.One;

        #endregion

        public Limb(TweenActor actor)
        {
            this.actor = actor;
        }

        public Limb ParentLimb { get; set; }

        /// <summary>
        /// Drawing order within the actor: lower depths first (see TweenActor.SortLimbs).
        /// </summary>
        public int Depth { get; set; }

        /// <summary>
        /// The parent's name read from the file, resolved once every limb is read.
        /// </summary>
        internal string ParentName { get; private set; }

        protected override SceneManager Scene
        {
            get { return actor.SceneManager; }
        }

        /// <summary>
        /// The joint's world matrix: the limb's own and tweened scale, roll and position, then its
        /// parent's World (or the actor's placement).
        /// </summary>
        public Matrix World
        {
            get
            {
                Matrix local = Matrix.CreateScale(Scale.X * tweenScale.X, Scale.Y * tweenScale.Y, 1)
                    * Matrix.CreateRotationZ(MathHelper.ToRadians(Roll + tweenRoll))
                    * Matrix.CreateTranslation(PosX + tweenPos.X, PosY + tweenPos.Y, 0);
                return local * (ParentLimb != null ? ParentLimb.World : actor.RootMatrix);
            }
        }

        /// <summary>
        /// World position of the joint.
        /// </summary>
        public Vector2 TransformedPos
        {
            get
            {
                Vector3 translation = World.Translation;
                return new Vector2(translation.X, translation.Y);
            }
        }

        protected override Matrix PlacementMatrix
        {
            get { return World; }
        }

        /// <summary>
        /// Reads a limb: the tile format (see Tile.Import) plus Name, Parent, Pos ("x,y"), Roll
        /// and Depth, all but Name optional.
        /// </summary>
        public override void Import(XElement node)
        {
            base.Import(node);
            Name = (string)node.Attribute("Name");
            ParentName = (string)node.Attribute("Parent");
            if (node.Attribute("Pos") != null)
                Pos = MathFunctions.Vector2FromString((string)node.Attribute("Pos"));
            Roll = Number(node, "Roll");
            Depth = (int)Number(node, "Depth");
        }
    }
}
