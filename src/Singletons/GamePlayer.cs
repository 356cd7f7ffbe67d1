using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MideLix.CosplayCafe.Singletons
{
	/// <summary>
	/// Abstraction layer between Rewired and Unity
	/// </summary>
	public static class GamePlayer
	{
        static EventSystem eventSystem;

        /// <summary>Shortcut to direct access to Rewired's Player class.</summary>
		public static Player GetPlayer()
		{
			// Only player 0 is used.
			return ReInput.players.GetPlayer(0);
		}

		/// <summary>Returns true if input is set to Keyboard & Mouse.</summary>
		public static bool IsMouse()
		{
			ControllerType controllerType = ReInput.controllers.GetLastActiveControllerType();

			switch(controllerType)
			{
				case ControllerType.Keyboard:
					return true;
				case ControllerType.Mouse:
					return true;
			}

			return false;
		}

		/// <summary>Returns true if input is set to Controller.</summary>
		public static bool IsController()
		{
			ControllerType controllerType = ReInput.controllers.GetLastActiveControllerType();

			// Any type but Keyboard or Mouse counts, so this always returns the opposite of
			// IsMouse.
			switch(controllerType)
			{
				case ControllerType.Keyboard:
					return false;
				case ControllerType.Mouse:
					return false;
			}

			return true;
		}

        public static void ToggleEventSystem(bool toggle)
        {
            // A destroyed EventSystem compares as null, so the cache refills; otherwise the first
            // one stays even if current changes.
            if(eventSystem == null) {
                eventSystem = EventSystem.current;
            }

            eventSystem.enabled = toggle;
        }
	}
}
