// Stand-in for XNA 4's GamerServices.SignedInGamer: a gamer signed in on one controller.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex, bool allowPurchaseContent)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges(allowPurchaseContent);
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
    }
}
