// Stand-in for XNA 4's GamerServices.GamerPrivileges.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Holds only AllowPurchaseContent, unlike XNA's class, which also reports communication,
    /// online and profile privileges.
    /// </summary>
    public class GamerPrivileges
    {
        internal GamerPrivileges(bool allowPurchaseContent)
        {
            AllowPurchaseContent = allowPurchaseContent;
        }

        public bool AllowPurchaseContent { get; private set; }
    }
}
