/*
 * Sequence event asset that ends a run. It checks the highscore first, then either fades back to
 * the Title scene or shows the endless-mode dialog. It never advances the sequence.
 */
using UnityEngine;
using MideLix.CosplayCafe.Singletons;

namespace MideLix.CosplayCafe.Sequences.Events
{
    [CreateAssetMenu(fileName = "New Game Ending Event", menuName = "Cosplay Cafe/Sequence Events/Unique/Game Ending", order = 499)]
    public class GameEndingEvent : SequenceEvent
    {
        public bool isGoodEnding;

        public override void ExecuteEvent(SequenceManager manager)
        {
            GlobalManager.Instance.CheckForHighscore();

            if (!isGoodEnding)
            {
                GlobalManager.Instance.ProcessFade(false, 5);
                GlobalManager.Instance.ChangeScene("Title");
            }
            else
            {
                GameManager.Instance.GameCanvas.ShowEndlessDialog();
            }
        }
    }
}
