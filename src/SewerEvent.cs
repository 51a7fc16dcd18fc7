/*
 * Adds a one-light shader pass with size 0.6 and each frame points it at the hero. The position is
 * the hero's offset from the view's top-left corner divided by the view's width and height.
 */
using Wimbledon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Invasion
{
    public class SewerEvent : Event
    {
        protected EffectParameter lightPos;
        protected Vector2 workPos;

        public SewerEvent(Map sourceMap, ObjectLayer objectLayer, string eventName)
            : base(objectLayer, eventName)
        {
            Shader pass = sceneManager.AddPass("onelight", "");

            lightPos = pass.Parameters["lightPos"];
            pass.Parameters["lightSize"].SetValue(0.6f);
        }

        public override void Update()
        {
            // A hero at the view's centre maps to 0.5 on each axis.
            workPos.X = (owner.Heroes[0].Character.PosX - (camera.PosX - camera.PersWidth / 2)) / camera.PersWidth;
            workPos.Y = (owner.Heroes[0].Character.PosY - (camera.PosY - camera.PersHeight / 2)) / camera.PersHeight;

            lightPos.SetValue(workPos);
        }
    }
}
