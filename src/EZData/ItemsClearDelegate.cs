/*
 * Delegate type with no parameters and no return value, named for clearing items.
 */
namespace EZData
{
    public delegate void ItemsClearDelegate();
}
