/*
 * Sequence event asset that shows a dialog on the game canvas from localization keys, at a width
 * that defaults to 1200. It does not advance the sequence itself.
 */
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Dialog", menuName = "Cosplay Cafe/Sequence Events/Show Dialog", order = 411)]
    public class ShowDialogEvent : SequenceEvent
    {
        [Header("Display")]
        public string dialogHeaderKey;
        public string dialogBodyKey;
        public string dialogBody2Key;

        [Header("Visibility")]
        public float dialogWidth = 1200f;

        public override void ExecuteEvent(SequenceManager manager)
        {
            // An empty second body key selects the single-body overload. A null key is not equal
            // to string.Empty, so it takes the two-body path.
            if (dialogBody2Key == string.Empty)
            {
                GameManager.Instance.GameCanvas.ShowDialog(dialogHeaderKey, dialogBodyKey, dialogWidth, true);
            }
            else
            {
                GameManager.Instance.GameCanvas.ShowDialog(dialogHeaderKey, dialogBodyKey, dialogBody2Key, dialogWidth, true);
            }
        }
    }
}
