namespace Wimbledon
{
    /// <summary>
    /// A character drawn by one frame-animated tile. Animations come in pairs: the even id faces
    /// left and id + 1 is the same clip facing right.
    /// </summary>
    public abstract class FrameCharacter : Character
    {
        protected Tile tile;

        public Tile Tile { get { return tile; } }

        /// <summary>
        /// True if the tile plays the clip anim in either facing.
        /// </summary>
        public virtual bool IsAnim(int anim)
        {
            return tile != null && tile.CurAnim / 2 == anim / 2;
        }

        /// <summary>
        /// Plays the clip anim in the current facing.
        /// </summary>
        public override void SetAnimation(int anim)
        {
            if (tile != null)
            {
                tile.SetAnimation(anim - anim % 2 + (FaceRight ? 1 : 0));
            }
        }
    }
}
