/*
 * Delegate type that reports a removal, passing only the position.
 */
namespace EZData
{
    public delegate void ItemRemoveDelegate(int position);
}
