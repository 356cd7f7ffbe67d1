using UnityEngine;

namespace MideLix.CosplayCafe.Data
{
    /// <summary>
    /// Shows a sprite field's asset as an icon in the editor (display only).
    /// </summary>
    public class AssetIconAttribute : PropertyAttribute
    {
    }
}
