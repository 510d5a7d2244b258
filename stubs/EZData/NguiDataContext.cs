// Stand-in for the NGUI data-binding library's NguiDataContext (the library is not available here):
// holds the Context that the bindings below it read. A dotted path "Foo.Bar" steps through the
// member Foo and ends at the member BarProperty.
using System.Reflection;
using UnityEngine;
using EZData;

public class NguiDataContext : MonoBehaviour
{
	public Context context;

	public Property<T> FindProperty<T>(string path, NguiBinding binding)
	{
		if (context == null || string.IsNullOrEmpty(path))
			return null;
		string[] parts = path.Split('.');
		object node = context;
		for (int i = 0; i < parts.Length - 1 && node != null; i++)
			node = MemberValue(node, parts[i]);
		if (node == null)
			return null;
		return MemberValue(node, parts[parts.Length - 1] + "Property") as Property<T>;
	}

	static object MemberValue(object node, string name)
	{
		PropertyInfo property = node.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
		if (property != null)
			return property.GetValue(node, null);
		FieldInfo field = node.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
		return (field != null) ? field.GetValue(node) : null;
	}
}
