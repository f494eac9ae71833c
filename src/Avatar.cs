namespace AdvancedTennis
{
    /// <summary>
    /// A player's look. Player only holds a field of it, set to null.
    /// </summary>
    public class Avatar
    {
    }
}
