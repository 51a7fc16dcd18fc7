/*
 * Wraps one particle system that draws a shield ball: its AutoAdding flag serves as the ball's lit
 * state, and Pos reads and writes the emitter position. The constructor loads the effect from XML
 * and adds it to the scene as a layer with emission off, and Deactivate also plays the absorb
 * sound.
 */
using Microsoft.Xna.Framework;
using Wimbledon;

namespace Invasion
{
    public class Barrierball
    {
        CustomParticleSystem particles;
        ObjectLayer owner;
        protected Vector2 pos;

        public bool IsActive { get { return particles.AutoAdding; } }
        public Vector2 Pos { get { return particles.Pos; } set { particles.Pos = value; } }

        public Barrierball(ObjectLayer objectLayer)
        {
            owner = objectLayer;

            particles = new CustomParticleSystem(owner.SceneManager, Vector3.Zero, owner.LayerCamera, 
                            2, "barrierball");
            particles.Import(WimbledonGlobal.GetRootNode(StringHelper.Home + "\\Effects\\barrierball.xml"));

            particles.Depth = 3;
            particles.AutoAdding = false;
            owner.SceneManager.AddLayer(particles);
        }

        public void Activate()
        {
            particles.AutoAdding = true;
        }

        public void Dispose()
        {
            owner.SceneManager.RemoveAndDisposeLayer(particles);
        }

        public void Deactivate()
        {
            particles.AutoAdding = false;
            SoundEngine.PlaySound("barrierabsorb");
        }
    }
}
