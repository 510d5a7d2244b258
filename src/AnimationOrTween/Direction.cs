namespace AnimationOrTween
{
    /// <summary>
    /// Reverse and Forward are -1 and 1 so a direction can be used as a sign.
    /// </summary>
    public enum Direction // Use this for Play(), bool for Toggle()
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
