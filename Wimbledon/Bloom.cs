namespace Wimbledon
{
    /// <summary>
    /// A glow over the scene that flares up when reset and fades over half a second; the scene
    /// draws it by adding the picture to itself at Intensity.
    /// </summary>
    public class Bloom
    {
        private const float FadePerFrame = 1f / 30f;

        public float Intensity { get; private set; }

        /// <summary>
        /// Flares the glow up to full.
        /// </summary>
        public virtual void Reset()
        {
            Intensity = 1f;
        }

        /// <summary>
        /// Fades the glow by timeDelta frames of 1/60 s.
        /// </summary>
        public void Update(float timeDelta)
        {
            Intensity = System.Math.Max(0f, Intensity - timeDelta * FadePerFrame);
        }
    }
}
