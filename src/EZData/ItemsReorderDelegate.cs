/*
 * Delegate type that reports a move, passing the old and new positions.
 */
namespace EZData
{
    public delegate void ItemsReorderDelegate(int oldPosition, int newPosition);
}
