// Stand-in for Rewired: player 0's actions are the console's `press` and `hold`; the last active
// controller is the mouse.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse
    }

    public class Player
    {
        public bool GetButton(string actionName) => UnityEngine.Engine.actionsHeld.Contains(actionName);

        public bool GetButtonDown(string actionName) => UnityEngine.Engine.actionsDown.Contains(actionName);

        public bool GetButtonUp(string actionName) => UnityEngine.Engine.actionsUp.Contains(actionName);
    }

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();

        public sealed class PlayerHelper
        {
            readonly Player player = new Player();

            /// <summary>
            /// Every id gives the same player here, where Rewired gives null for an id that has no
            /// player.
            /// </summary>
            public Player GetPlayer(int playerId) => player;
        }

        public sealed class ControllerHelper
        {
            public ControllerType GetLastActiveControllerType() => ControllerType.Mouse;
        }
    }
}
