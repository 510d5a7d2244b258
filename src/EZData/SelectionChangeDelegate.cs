/*
 * Delegate type with no parameters and no return value, named for selection changes.
 */
namespace EZData
{
    public delegate void SelectionChangeDelegate();
}
