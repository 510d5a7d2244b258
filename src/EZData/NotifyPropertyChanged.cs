/*
 * Delegate type with no parameters and no return value, used as a property-change callback.
 */
namespace EZData
{
    public delegate void NotifyPropertyChanged();
}
