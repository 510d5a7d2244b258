/*
 * Declares Command, a delegate type for a method with no parameters and no return value.
 */
namespace EZData
{
    public delegate void Command();
}
