/*
 * Declares an empty Unity component with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace MideLix.CosplayCafe.Menus
{
    public class DownloadWebFiles : MonoBehaviour
    {

    }
}
