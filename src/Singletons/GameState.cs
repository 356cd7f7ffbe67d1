/*
 * The phases the game can be in.
 */
namespace MideLix.CosplayCafe.Singletons
{
    public enum GameState
    {
        Management,
        Breakdown,
        SpecialCustomer,
        StoryEvent,
        Gameplay
    }
}
