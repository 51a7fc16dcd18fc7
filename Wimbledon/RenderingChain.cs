using System.Collections.Generic;

namespace Wimbledon
{
    /// <summary>
    /// The passes the scene picture goes through: the bloom's two and the saturation pass
    /// (Passes[2]), then any the game adds. The passes are stand-ins (see Shader).
    /// </summary>
    public class RenderingChain
    {
        public RenderingChain()
        {
            Passes = new List<Shader>
            {
                new Shader("bloom", "Extract"),
                new Shader("bloom", "Combine"),
                new Shader("saturate", "Saturate"),
            };
        }

        public List<Shader> Passes { get; private set; }
    }
}
