/*
 * Splits a character into six sprite pieces (head, torso, two arms, two legs) and throws them
 * outward when activated. The constructor cuts each piece from the owner's texture, choosing the
 * source rectangle by owner type, adds it to the owner's tile layer hidden and centres its origin.
 * Activate records the size, draws a velocity for each piece, shows them all and places them at
 * the owner's centre. Each Update then adds gravity, caps the fall speed, and moves and spins
 * every piece until the owner calls RemoveTiles.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Wimbledon;

namespace Invasion {
    public class SegmentedBodyExplosion {
        #region Fields

        /// <summary>
        /// Named pieces map to fixed slots: left leg 0, right leg 1, right arm 2, left arm 3, torso
        /// 4, head 5. limbSpeeds numbers the arms in the opposite order (left 2, right 3), and
        /// Update pairs by limbSpeeds index, so the two orders must stay in step.
        /// </summary>
        Tile head { get { return tiles[5]; } set { tiles[5] = value; } }
        Tile rightArm { get { return tiles[2]; } set { tiles[2] = value; } }
        Tile leftArm { get { return tiles[3]; } set { tiles[3] = value; } }
        Tile torso { get { return tiles[4]; } set { tiles[4] = value; } }
        Tile leftLeg { get { return tiles[0]; } set { tiles[0] = value; } }
        Tile rightLeg { get { return tiles[1]; } set { tiles[1] = value; } }

        private Tile[] tiles;

        public Tile[] Tiles { get { return tiles; } }

        /// <summary>
        /// One velocity per piece, created by FindLimbSpeeds; Update reads it before Activate, so
        /// isActive guards that.
        /// </summary>
        protected VectorRect[] limbSpeeds;

        private BipedalCharacter owner;

        protected bool isActive, isBig;

        #endregion

        #region Methods

        public SegmentedBodyExplosion(BipedalCharacter ownerCharacter) {
            this.owner = ownerCharacter;
            this.isActive = false;

            this.CreateTiles();
            this.FindOrigins();
        }

        public void RemoveTiles() {
            this.owner.ObjectLayer.TileLayer.RemoveTile(head);
            this.owner.ObjectLayer.TileLayer.RemoveTile(torso);
            this.owner.ObjectLayer.TileLayer.RemoveTile(rightLeg);
            this.owner.ObjectLayer.TileLayer.RemoveTile(leftLeg);
            this.owner.ObjectLayer.TileLayer.RemoveTile(rightArm);
            this.owner.ObjectLayer.TileLayer.RemoveTile(leftArm);
        }

        protected void CreateTiles() {
            tiles = new Tile[6];
            TileLayer charLayer = owner.ObjectLayer.TileLayer;
            Texture2D charTexture = owner.Tile.Texture;

            // Head.
            Rectangle baseHeadTile = new Rectangle(264, 88, 9, 6);
            // The BazookaSentry check runs after the Sentry check, so its rectangle wins whenever
            // both tests pass. The same order holds for every piece below.
            if (owner is Sentry) {
                baseHeadTile = new Rectangle(721, 0, 9, 7);
            }
            if (owner is BazookaSentry) {
                baseHeadTile = new Rectangle(776, 8, 9, 5);
            }
            head = new Tile(charLayer, charTexture, baseHeadTile,
                new Vector2(0f), Vector3.Zero, Vector2.One, Vector3.Zero, false, false);
            charLayer.AddTile(head);

            // Torso.
            Rectangle baseTorsoTile = new Rectangle(264, 106, 8, 17);
            if (owner is Sentry) {
                baseTorsoTile = new Rectangle(668, 0, 12, 13);
            }
            if (owner is BazookaSentry) {
                baseTorsoTile = new Rectangle(785, 8, 15, 15);
            }
            torso = new Tile(charLayer, charTexture, baseTorsoTile,
                new Vector2(0f), Vector3.Zero, Vector2.One, Vector3.Zero, false, false);
            charLayer.AddTile(torso);

            // Legs.
            Rectangle baseLegTile = new Rectangle(309, 87, 14, 10);
            if (owner is Sentry) {
                baseLegTile = new Rectangle(659, 0, 10, 14);
            }
            if (owner is BazookaSentry) {
                baseLegTile = new Rectangle(821, 8, 14, 8);
            }
            leftLeg = new Tile(charLayer, charTexture, baseLegTile,
                new Vector2(0f), Vector3.Zero, Vector2.One, Vector3.Zero, false, false);
            charLayer.AddTile(leftLeg);
            // The right piece uses the same rectangle as the left one and differs only in the true
            // flag passed where the left passes false.
            rightLeg = new Tile(charLayer, charTexture, baseLegTile,
                new Vector2(0f), Vector3.Zero, Vector2.One, Vector3.Zero, true, false);
            charLayer.AddTile(rightLeg);

            // Arms.
            Rectangle baseArmTile = new Rectangle(309, 87, 14, 10);
            if (owner is Sentry) {
                baseArmTile = new Rectangle(702, 0, 12, 15);
            }
            if (owner is BazookaSentry) {
                baseArmTile = new Rectangle(845, 8, 13, 16);
            }
            leftArm = new Tile(charLayer, charTexture, baseArmTile,
                new Vector2(0f), Vector3.Zero, Vector2.One, Vector3.Zero, false, false);
            charLayer.AddTile(leftArm);
            rightArm = new Tile(charLayer, charTexture, baseArmTile,
                new Vector2(0f), Vector3.Zero, Vector2.One, Vector3.Zero, true, false);
            charLayer.AddTile(rightArm);

            // Hide tiles.
            head.Visible = false;
            torso.Visible = false;
            leftArm.Visible = false;
            rightArm.Visible = false;
            leftLeg.Visible = false;
            rightLeg.Visible = false;
        }

        /// <summary>
        /// Each origin is half the piece's dimensions; for the default 9 × 6 head that is (4.5, 3).
        /// </summary>
        protected void FindOrigins() {
            head.Origin = new Vector3(head.Dimensions / 2f, 0f);
            torso.Origin = new Vector3(torso.Dimensions / 2f, 0f);
            leftLeg.Origin = new Vector3(leftLeg.Dimensions / 2f, 0f);
            rightLeg.Origin = new Vector3(rightLeg.Dimensions / 2f, 0f);
            leftArm.Origin = new Vector3(leftArm.Dimensions / 2f, 0f);
            rightArm.Origin = new Vector3(rightArm.Dimensions / 2f, 0f);
        }

        protected void FindLimbSpeeds() {
            limbSpeeds = new VectorRect[6];
            // Each piece gets an X speed drawn with bounds ±xBound and a Y speed drawn between
            // -yBound and -yBound / 2, so pieces start upward. Small gives X bounds -5 and 6 and Y
            // bounds -7 and -3 after integer division; big gives -9 and 10 and -10 and -5.
            int xBound = isBig ? 9 : 5;
            int yBound = isBig ? 10 : 7;
            limbSpeeds[0] = new VectorRect(
                Gus.NextInt(-xBound, xBound + 1), Gus.NextInt(-yBound, -yBound / 2), leftLeg);
            limbSpeeds[1] = new VectorRect(
                Gus.NextInt(-xBound, xBound + 1), Gus.NextInt(-yBound, -yBound / 2), rightLeg);
            limbSpeeds[2] = new VectorRect(
                Gus.NextInt(-xBound, xBound + 1), Gus.NextInt(-yBound, -yBound / 2), leftArm);
            limbSpeeds[3] = new VectorRect(
                Gus.NextInt(-xBound, xBound + 1), Gus.NextInt(-yBound, -yBound / 2), rightArm);
            limbSpeeds[4] = new VectorRect(
                Gus.NextInt(-xBound, xBound + 1), Gus.NextInt(-yBound, -yBound / 2), torso);
            limbSpeeds[5] = new VectorRect(
                Gus.NextInt(-xBound, xBound + 1), Gus.NextInt(-yBound, -yBound / 2), head);
        }

        public void Activate(bool isBigExplosion) {
            // isBig is assigned before FindLimbSpeeds because that method reads it for the bounds.
            isBig = isBigExplosion;
            this.FindLimbSpeeds();
            isActive = true;

            head.Visible = true;
            torso.Visible = true;
            leftArm.Visible = true;
            rightArm.Visible = true;
            leftLeg.Visible = true;
            rightLeg.Visible = true;

            // Every piece starts at the owner's centre, so the velocities alone spread them.
            head.Pos = owner.CentrePos;
            leftLeg.Pos = owner.CentrePos;
            rightLeg.Pos = owner.CentrePos;
            torso.Pos = owner.CentrePos;
            leftArm.Pos = owner.CentrePos;
            rightArm.Pos = owner.CentrePos;
        }

        public void Update() {
            if (isActive) {
                // Update Speeds.
                for (int i = 0; i < 6; i++) {
                    // Gravity.
                    limbSpeeds[i].Y += 0.2f * owner.ObjectLayer.TimeDelta;

                    // General Update.
                    limbSpeeds[i].Update(owner.Terrain);

                    // Cap y.
                    if (limbSpeeds[i].Y > 8f) {
                        limbSpeeds[i].Y = 8f;
                    }
                }

                // Apply velocities.
                float seconds = owner.ObjectLayer.TimeDelta * 0.6f;
                leftLeg.Pos += limbSpeeds[0].Pos * seconds;
                rightLeg.Pos += limbSpeeds[1].Pos * seconds;
                leftArm.Pos += limbSpeeds[2].Pos * seconds;
                rightArm.Pos += limbSpeeds[3].Pos * seconds;
                torso.Pos += limbSpeeds[4].Pos * seconds;
                head.Pos += limbSpeeds[5].Pos * seconds;

                // Spin.
                seconds *= 2.5f;
                leftLeg.Roll += limbSpeeds[0].X * seconds;
                rightLeg.Roll += limbSpeeds[1].X * seconds;
                leftArm.Roll += limbSpeeds[2].X * seconds;
                rightArm.Roll += limbSpeeds[3].X * seconds;
                torso.Roll += limbSpeeds[4].X * seconds;
                head.Roll += limbSpeeds[5].X * seconds;
            }
        }

        #endregion
    }
}
