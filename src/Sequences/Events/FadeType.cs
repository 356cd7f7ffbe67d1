/*
 * Fade choices: out then in, out only, or in only.
 */
namespace MideLix.CosplayCafe.Sequences.Events
{
    public enum FadeType
    {
        FadeOutAndIn,
        FadeOut,
        FadeIn
    }
}
