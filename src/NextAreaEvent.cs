using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    /// <summary>
    /// Level prop at the end of a scrolling area. While the area runs, troopers riding the bike
    /// scroll at the speed setting's X; when the first hero passes the prop they slow to the end
    /// speed's X and the next level file is loaded, the hero keeping its place relative to the
    /// prop.
    /// </summary>
    public class NextAreaEvent : Event
    {
        protected Vector2 pos;
        protected Vector2 speedSetting;
        protected Vector2 endSpeed;
        protected string file;
        protected bool speedSet;

        public NextAreaEvent(ObjectLayer objectLayer, Vector2 pos, Vector2 speedSetting, Vector2 endSpeed, string file, string name)
            : base(objectLayer, name)
        {
            this.pos = pos;
            this.speedSetting = speedSetting;
            this.endSpeed = endSpeed;
            this.file = file;
        }

        protected void SetScrollSpeed(float speed)
        {
            foreach (Hero hero in owner.Heroes)
            {
                if (hero.Character is InvasionTrooper && ((InvasionTrooper)hero.Character).BikeActivated)
                {
                    ((InvasionTrooper)hero.Character).SetScrollSpeed(speed);
                }
            }
        }

        public override void Update()
        {
            if (!speedSet)
            {
                SetScrollSpeed(speedSetting.X);
                speedSet = true;
            }

            BipedalCharacter hero = owner.Heroes[0].Character;
            if (hero.PosX < pos.X)
            {
                return;
            }

            SetScrollSpeed(endSpeed.X);
            isActive = false;
            owner.SetCurrentMap(hero.Pos - pos, file, false);
        }
    }
}
