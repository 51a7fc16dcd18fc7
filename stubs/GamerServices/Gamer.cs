// Stand-in for XNA 4's GamerServices.Gamer. No one signs in to Xbox Live here, so the
// collection of signed-in gamers is empty.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }
}
