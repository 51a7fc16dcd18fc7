using System;
using System.Globalization;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A sprite on a TileLayer, with frame animations that can be read from a character file.
    /// </summary>
    public class Tile : TexturedPrimitive
    {
        #region Initialization

        /// <summary>
        /// A tile of no layer: a limb, drawn by its actor.
        /// </summary>
        protected Tile()
        {
        }

        /// <summary>
        /// An empty tile: no texture or animations until they are set, imported or cloned. The
        /// tile is not added to the layer.
        /// </summary>
        public Tile(TileLayer owner)
        {
            Owner = owner;
        }

        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos)
            : this(owner, texture, sourceRect, pos, Vector3.Zero)
        {
        }

        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos, Vector3 origin)
            : this(owner, texture, sourceRect, pos, origin, Vector2.One, Vector3.Zero)
        {
        }

        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos, Vector3 origin, Vector2 scale, Vector3 rotation)
            : this(owner, texture, sourceRect, pos, origin, scale, rotation, false, false)
        {
        }

        /// <summary>
        /// A tile showing one rectangle of a texture: animation 0 holds that single frame.
        /// </summary>
        /// <param name="rotation">Z is the roll, in degrees.</param>
        public Tile(TileLayer owner, Texture2D texture, Rectangle sourceRect, Vector2 pos, Vector3 origin, Vector2 scale, Vector3 rotation, bool mirrorHorizontal, bool mirrorVertical)
        {
            Owner = owner;
            Texture = texture;
            FrameAnimation animation = new FrameAnimation(0, false);
            animation.AddFrame(new Frame(texture, new Vector2(sourceRect.X, sourceRect.Y),
                new Vector2(sourceRect.Width, sourceRect.Height), Vector2.Zero, 0, false, true));
            AddAnimation(animation);
            Pos = pos;
            Origin = origin;
            Scale = scale;
            Roll = rotation.Z;
            MirrorHorizontal = mirrorHorizontal;
            MirrorVertical = mirrorVertical;
        }

        #endregion

        public TileLayer Owner { get; private set; }

        /// <summary>
        /// The scene whose media the tile's textures come from.
        /// </summary>
        protected virtual SceneManager Scene
        {
            get { return Owner.SceneManager; }
        }

        /// <summary>
        /// Makes this tile a copy of source: texture, animations (with their own copies of the
        /// frames), current animation, placement, flags and colours.
        /// </summary>
        public virtual void CloneInfo(Tile source)
        {
            Texture = source.Texture;
            Animations.Clear();
            foreach (FrameAnimation animation in source.Animations)
                Animations.Add(animation.Clone());
            CurAnim = source.CurAnim;
            Dimensions = source.Dimensions;
            Pos = source.Pos;
            Origin = source.Origin;
            Scale = source.Scale;
            Roll = source.Roll;
            MirrorHorizontal = source.MirrorHorizontal;
            MirrorVertical = source.MirrorVertical;
            Transform = source.Transform;
            Animate = source.Animate;
            AnimMul = source.AnimMul;
            source.VertColors.CopyTo(VertColors, 0);
        }

        /// <summary>
        /// Reads a tile from a character file, adding its animations in file order:
        /// <code>
        /// &lt;Tile Texture="hero.png" Origin="0,0"&gt;
        ///   &lt;Animation Loop="true"&gt;
        ///     &lt;Frame X="0" Y="0" W="64" H="64" Length="80" DevX="0" DevY="0" Mirror="false"/&gt;
        ///   &lt;/Animation&gt;
        /// &lt;/Tile&gt;
        /// </code>
        /// Texture is a name in the textures folder. Origin, Loop (false), Length (ms, 0 holds the
        /// frame), DevX, DevY and Mirror may be left out.
        /// </summary>
        public virtual void Import(XElement node)
        {
            Texture = Scene.Media.CreateTexture2DFromFile((string)node.Attribute("Texture"));
            if (node.Attribute("Origin") != null)
                Origin = new Vector3(MathFunctions.Vector2FromString((string)node.Attribute("Origin")), 0);
            foreach (XElement animNode in node.Elements("Animation"))
            {
                FrameAnimation animation = new FrameAnimation(0, (bool?)animNode.Attribute("Loop") ?? false);
                foreach (XElement f in animNode.Elements("Frame"))
                {
                    animation.AddFrame(new Frame(Texture, new Vector2(Number(f, "X"), Number(f, "Y")),
                        new Vector2(Number(f, "W"), Number(f, "H")), new Vector2(Number(f, "DevX"), Number(f, "DevY")),
                        (int)Number(f, "Length"), (bool?)f.Attribute("Mirror") ?? false, true));
                }
                AddAnimation(animation);
            }
        }

        /// <summary>
        /// A number attribute, 0 when absent.
        /// </summary>
        protected static float Number(XElement node, string name)
        {
            XAttribute attribute = node.Attribute(name);
            return attribute == null ? 0 : Convert.ToSingle(attribute.Value, CultureInfo.InvariantCulture);
        }
    }
}
