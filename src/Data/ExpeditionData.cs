namespace BeastBreaker.Data
{
    /// <summary>
    /// The expedition chosen for the current game.
    /// </summary>
    public class ExpeditionData
    {
    }
}
