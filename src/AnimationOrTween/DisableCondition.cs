namespace AnimationOrTween
{
    /// <summary>
    /// Whether a tween disables its object after playing, and in which direction.
    /// </summary>
    public enum DisableCondition
    {
        DisableAfterReverse = -1, // Disable after tweening in reverse (back to original)
        DoNotDisable = 0,
        DisableAfterForward = 1, // Disable after tweening forward (initial to final)
    }
}
