// Stand-in for XNA 4's GamerServices.MessageBoxIcon.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
    }
}
