/*
 * Sequence event asset that registers the request with GameManager and then runs the nested dialog
 * event directly with the same manager. The dialog field must be assigned.
 */
using UnityEngine;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Request Start", menuName = "Cosplay Cafe/Sequence Events/Request Start", order = 421)]
    public class RequestStartEvent : SequenceEvent
    {
        [Header("Request")]
        public Request request;

        [Header("Dialog")]
        public ShowDialogEvent dialog;

        public override void ExecuteEvent(SequenceManager manager)
        {
            GameManager.Instance.AddRequest(request);
            dialog.ExecuteEvent(manager);
        }
    }
}
