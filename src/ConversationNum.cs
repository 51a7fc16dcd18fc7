namespace Invasion
{
    /// <summary>
    /// Conversations named rather than numbered; the bike boss's two come just before its
    /// defeat conversation, 28.
    /// </summary>
    public enum ConversationNum
    {
        BikeBoss1 = 26,
        BikeBoss2 = 27,
    }
}
