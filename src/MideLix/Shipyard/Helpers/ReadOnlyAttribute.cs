using UnityEngine;

namespace MideLix.Shipyard.Helpers
{
    /// <summary>
    /// Shows a field as read-only in the editor (display only).
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
