namespace Prinetix.Swaperoo
{
    /// <summary>
    /// Empty level event.
    /// </summary>
    public class LevelEvent_Empty : LevelEvent
    {

    }
}
