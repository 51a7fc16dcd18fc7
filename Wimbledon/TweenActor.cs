using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Wimbledon
{
    /// <summary>
    /// A layer drawing a jointed figure: limbs hung on parent limbs, posed by tween animations.
    /// The actor's placement (mirror when facing left, Scale, Pos, then Transform) carries the
    /// limbs that have no parent.
    /// </summary>
    public class TweenActor : Layer
    {
        private int currentAnimIndex;

        public TweenActor(SceneManager sceneManager, Vector3 pos, Camera camera, int depth, string name)
            : base(sceneManager, pos, camera, depth, name)
        {
            Limbs = new List<Limb>();
            Anims = new List<TweenAnimation>();
            FaceRight = true;
            Scale = Vector2.One;
            TimeMultiplier = 1;
            Transform = Matrix.Identity;
            Shader = new Shader("saturate", "Normal");
        }

        #region Properties

        public List<Limb> Limbs { get; private set; }

        public List<TweenAnimation> Anims { get; private set; }

        public TweenAnimation CurrentAnim
        {
            get { return Anims[currentAnimIndex]; }
        }

        public int CurrentAnimIndex
        {
            get { return currentAnimIndex; }
        }

        /// <summary>
        /// Facing left mirrors the actor about x = 0, then shifts it by FaceLeftDev.
        /// </summary>
        public bool FaceRight { get; set; }

        public Vector3 FaceLeftDev { get; set; }

        /// <summary>
        /// Asks for the limbs to be posed on the next update even while the animation is paused.
        /// </summary>
        public bool IsChanged { get; set; }

        public Vector2 Scale { get; set; }

        /// <summary>
        /// Speed of every animation of the actor.
        /// </summary>
        public float TimeMultiplier { get; set; }

        /// <summary>
        /// Applied after the actor's own placement, e.g. the world matrix of its body mask.
        /// </summary>
        public Matrix Transform { get; set; }

        /// <summary>
        /// The actor's own effect (a stand-in, see Shader).
        /// </summary>
        public Shader Shader { get; private set; }

        /// <summary>
        /// The placement that limbs without a parent hang on.
        /// </summary>
        internal Matrix RootMatrix
        {
            get
            {
                Matrix face = FaceRight ? Matrix.Identity : Matrix.CreateScale(-1, 1, 1) * Matrix.CreateTranslation(FaceLeftDev);
                return face * Matrix.CreateScale(Scale.X, Scale.Y, 1) * Matrix.CreateTranslation(PosX, PosY, 0) * Transform;
            }
        }

        #endregion

        #region Methods

        public virtual Limb FindLimb(string name)
        {
            return Limbs.Find(limb => limb.Name == name);
        }

        /// <summary>
        /// Switches to another animation and starts it from its beginning.
        /// </summary>
        public override void SetAnimation(int anim)
        {
            if (anim == currentAnimIndex)
                return;
            currentAnimIndex = anim;
            CurrentAnim.Reset();
            IsChanged = true;
        }

        /// <summary>
        /// Puts the limbs in drawing order by their Depth, keeping the order of equal depths.
        /// </summary>
        public virtual void SortLimbs()
        {
            List<Limb> sorted = Limbs.OrderBy(limb => limb.Depth).ToList();
            Limbs.Clear();
            Limbs.AddRange(sorted);
        }

        /// <summary>
        /// Frees a limb from its parent, leaving its joint where it is now.
        /// </summary>
        public virtual void UnattachLimb(Limb limb)
        {
            Vector3 joint = Vector3.Transform(limb.World.Translation, Matrix.Invert(RootMatrix));
            limb.ParentLimb = null;
            limb.Pos = new Vector2(joint.X, joint.Y) - limb.tweenPos;
        }

        /// <summary>
        /// Moves the current animation on (TimeDelta times both time multipliers), poses the limbs
        /// and updates their frame animations.
        /// </summary>
        public override void Update()
        {
            if (Anims.Count > 0 && (CurrentAnim.Animate || IsChanged))
            {
                CurrentAnim.Update(timeDelta * TimeMultiplier);
                CurrentAnim.Pose();
                IsChanged = false;
            }
            foreach (Limb limb in Limbs.ToArray())
                limb.Update(timeDelta);
        }

        public override void Draw()
        {
            sceneManager.DrawPrimitives(Limbs, View, Blend.InverseSourceAlpha);
        }

        /// <summary>
        /// Reads an actor:
        /// <code>
        /// &lt;TweenActor&gt;
        ///   &lt;Limb Name="torso" Parent="" Pos="0,0" Roll="0" Depth="0" Texture="x.png" Origin="16,16"&gt;
        ///     &lt;Animation&gt;&lt;Frame X="0" Y="0" W="32" H="32"/&gt;&lt;/Animation&gt;
        ///   &lt;/Limb&gt;
        ///   &lt;Tween Loop="true"&gt;
        ///     &lt;Key Time="0"&gt;&lt;Pose Limb="torso" Pos="0,0" Rot="0" Scale="1,1"/&gt;&lt;/Key&gt;
        ///     &lt;Key Time="40"&gt;&lt;Pose Limb="torso" Pos="0,-4" Rot="10" Scale="1,1"/&gt;&lt;/Key&gt;
        ///   &lt;/Tween&gt;
        /// &lt;/TweenActor&gt;
        /// </code>
        /// Limbs are in the tile format (Tile.Import, Limb.Import); Parent names a limb. Each Tween
        /// is an animation, its keys in time order (Time in frames of 1/60 s) and every key posing
        /// the same limbs in the same order; Pos is added to the limb's position, Rot (degrees)
        /// to its roll and Scale multiplies its scale, and all three may be left out.
        /// </summary>
        public override void Import(XElement node)
        {
            base.Import(node);
            foreach (XElement limbNode in node.Elements("Limb"))
            {
                Limb limb = new Limb(this);
                limb.Import(limbNode);
                Limbs.Add(limb);
            }
            foreach (Limb limb in Limbs)
                if (!string.IsNullOrEmpty(limb.ParentName))
                    limb.ParentLimb = FindLimb(limb.ParentName);
            foreach (XElement tweenNode in node.Elements("Tween"))
            {
                TweenAnimation anim = new TweenAnimation((bool?)tweenNode.Attribute("Loop") ?? false);
                foreach (XElement keyNode in tweenNode.Elements("Key"))
                {
                    TweenFrame frame = new TweenFrame((int)keyNode.Attribute("Time"));
                    foreach (XElement poseNode in keyNode.Elements("Pose"))
                    {
                        TweenTile pose = new TweenTile(FindLimb((string)poseNode.Attribute("Limb")));
                        if (poseNode.Attribute("Pos") != null)
                            pose.Pos = MathFunctions.Vector2FromString((string)poseNode.Attribute("Pos"));
                        pose.Rot = new Vector3(0, 0, (float?)poseNode.Attribute("Rot") ?? 0);
                        if (poseNode.Attribute("Scale") != null)
                            pose.Scale = MathFunctions.Vector2FromString((string)poseNode.Attribute("Scale"));
                        frame.TweenTiles.Add(pose);
                    }
                    anim.FrameList.Add(frame);
                }
                Anims.Add(anim);
            }
            IsChanged = true;
        }

        #endregion
    }
}
