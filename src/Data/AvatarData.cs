namespace BeastBreaker.Data
{
    /// <summary>
    /// The player's avatar for the current game.
    /// </summary>
    public class AvatarData
    {
        public int renownLevel;
    }
}
