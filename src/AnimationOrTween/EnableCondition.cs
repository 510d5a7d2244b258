namespace AnimationOrTween
{
    /// <summary>
    /// Whether the object is activated before the tween plays.
    /// </summary>
    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay, // Immediatly active object if it's not already.
    }
}
