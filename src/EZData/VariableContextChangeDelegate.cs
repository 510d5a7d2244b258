/*
 * Delegate type with no parameters and no return value, named for variable-context changes.
 */
namespace EZData
{
    public delegate void VariableContextChangeDelegate();
}
