using Wimbledon;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class Temple1Event : Event
    {
        public enum TempleState
        {
            Approach,
            Ambush
        }

        protected TempleState state;

        public Temple1Event(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            camera.LockedControls = false;
            camera.PosX = 700;
            camera.PosY = -368;

            state = TempleState.Approach;
        }

        public override void Update()
        {
            switch (state)
            {
                default:
                    break;

                case TempleState.Approach:
                    // Unlocks the camera again every frame, in case something else locks it while
                    // the script pans.
                    if (camera.LockedControls)
                    {
                        camera.LockedControls = false;
                    }

                    // The CinematicsOn check makes the head and cinematics setup run once.
                    if (camera.PosX < 600 && !owner.CinematicsOn)
                    {
                        ((Ninja)owner.Heroes[0]).InitializeFloatHead(-1);
                        ((Ninja)owner.Heroes[0]).PermHead = true;
                        owner.EnableCinematics();
                    }

                    // The checks run in order, so the lowest threshold passed wins. At X 380 all
                    // three match and "of town" is the caption shown.
                    if (camera.PosX < 550)
                    {
                        owner.SceneManager.SetCaptionText("Meanwhile");
                    }
                    if (camera.PosX < 450)
                    {
                        owner.SceneManager.SetCaptionText("On the other side");
                    }
                    if (camera.PosX < 400)
                    {
                        owner.SceneManager.SetCaptionText("of town");
                    }

                    float camSpeed = timeDelta * 8;
                    camera.PosX -= camSpeed;

                    // Reaching the map's left limit ends the pan. Everything that follows runs
                    // once because the state changes.
                    if (camera.PosX < owner.CurrentMap.MinPoint.X)
                    {
                        camera.LockedControls = true;
                        state = TempleState.Ambush;

                        owner.DisableCinematics();
                        owner.SceneManager.SetCaptionText("");

                        Conversation.StartConversation(14, true);

                        ((Ninja)owner.Heroes[0]).PermHead = false;

                    }

                    break;
            }
        }

    }
}
