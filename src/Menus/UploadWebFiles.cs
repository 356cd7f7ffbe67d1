/*
 * Declares an empty component with no fields and no behaviour.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Menus
{
    public class UploadWebFiles : MonoBehaviour
    {
        
    }
}
