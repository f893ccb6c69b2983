
/*
 * Callback contract for objects notified with LevelLoadedArgs after a level has loaded.
 */
namespace Prinetix.Swaperoo
{
    public interface ILevelLoadHandler
    {
        void OnLevelLoaded(LevelLoadedArgs args);
    }
}
