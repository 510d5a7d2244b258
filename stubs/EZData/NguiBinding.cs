// Stand-in for the NGUI data-binding library's NguiBinding (the library is not available here): the
// base of the bindings. Path names the bound value; Start binds it through UpdateBinding, which
// subclasses override, and GetContext finds the nearest NguiDataContext on this object or a parent.
using UnityEngine;

public class NguiBinding : MonoBehaviour
{
	public string Path;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		UpdateBinding();
	}

	public virtual void UpdateBinding()
	{
	}

	protected NguiDataContext GetContext()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			NguiDataContext context = t.GetComponent<NguiDataContext>();
			if (context != null)
				return context;
		}
		return null;
	}
}
