/*
 * Ends a stage with a short scene: a scripted Ninja walks left while hero controls are locked and
 * the music paused, conversation 32 plays once it stops at x 192, and after that conversation
 * expires the game moves to the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using Wimbledon;

namespace Invasion
{
    public class SpaceTripEvent : Event
    {
        private Ninja ninja;        
        private bool movingNinja;
        private float counter;       
        
        public SpaceTripEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            ninja = new Ninja(owner, 1, PlayerDevice.Keyboard, true);
            ninja.Controls.Enable = false;
            objectLayer.LayerCamera.RestrictTo1PView = true;
            ninja.Controls.Keys("Left").FeedInput();
            ninja.PosX = 380;
            ninja.PosY = 208;
            owner.AddCharacter(ninja);

            owner.LockHeroControls();
            movingNinja = true;

            SoundEngine.PauseBGM();
        }

        public override void Update()
        {
            // Runs only on the first frame the camera is locked, since it clears the lock and
            // places the camera at (195, 120).
            if (camera.LockedControls)
            {
                camera.LockedControls = false;
                owner.LayerCamera.RestrictTo1PView = true;
                camera.PosX = 195;
                camera.PosY = 120;
            }

            // movingNinja makes this stop-and-talk step happen once.
            if ((ninja.PosX < 192) && movingNinja)
            {
                movingNinja = false;
                ninja.Controls.Keys("Left").UnfeedInput();
                owner.UnlockHeroControls();

                

                Conversation.StartConversation(32, true);
                
            }


            if (!movingNinja && Conversation.Expired)
            {
                owner.LockHeroControls();
                 GameScreen.ChangeStage("gotomainmenu", false);
            }
        }

        public override void Undo()
        {
            base.Undo();
        }
    }
}
