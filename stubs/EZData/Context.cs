// Stand-in for EZData's Context (the binding library is not available here): the base class of data
// contexts. A context offers a bindable value Foo through a public member FooProperty of type
// Property<T>; NguiDataContext finds it by that name.
namespace EZData
{
	public class Context
	{
	}
}
