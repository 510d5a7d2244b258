/*
 * Delegate type that reports an insert, passing its position and the inserted Context.
 */
namespace EZData
{
    public delegate void ItemInsertDelegate(int position, Context insertedItem);
}
