namespace MideLix.CosplayCafe.Sequences
{
    /// <summary>
    /// The side of the text box where an actor's name is shown
    /// </summary>
    public enum NameBoxPosition
    {
        Left,
        Right
    }

    /// <summary>
    /// How a message is said: spoken aloud or thought
    /// </summary>
    public enum MessageType
    {
        Speech,
        Thought
    }
}
