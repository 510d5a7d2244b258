using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// life time scoped to a level.
/// 	e.g. seed pearl prefab -> pool.
/// 	level finished: pool.destroy_all_objects().
/// 	level started: pool.repopulate(seed_pearl_prefab).
/// pass in a prefab.
///  call get_object() to get a new (previously active/disabled) prefab.
/// call return_object(item) to return one to the pool.
/// </summary>

public class GameObjectPool : MonoBehaviour 
{
	private Stack<GameObject> m_pool;
	private int m_initial_count;
	private GameObject m_prefab;
	private Transform m_parent;
	readonly object m_pool_lock = new object();
	
	/// <summary>
	/// Prewarms initial_count inactive instances; initial_capacity only sizes the stack. The pool
	/// must be initialised before any other call, because m_pool is null until then.
	/// </summary>
	public void init( int initial_capacity, int initial_count, GameObject prefab, Transform parent )
	{
		m_pool = new Stack< GameObject >( initial_capacity );
		m_initial_count = initial_count;
		m_prefab = prefab;
		m_parent = parent;
		for( int i = 0; i < initial_count; ++i )
		{
			GameObject new_object = (GameObject)UnityEngine.Object.Instantiate( prefab );
			new_object.SetActiveRecursively(false);
			if( parent != null )
			{
				new_object.transform.parent = parent;
			}
			m_pool.Push( new_object );
		}
	}	
	
	public void init( int initial_capacity, int initial_count, Component prefab, Transform parent )
	{
		init( initial_capacity, initial_count, prefab.gameObject, parent );
	}
	
	public void repopulate( GameObject prefab )
	{
		// Only pooled, inactive objects are destroyed. Objects handed out earlier stay alive and
		// can still be returned, even when they come from the previous prefab.
		m_prefab = prefab;
		destroy_all_objects();		
		for( int i = 0; i < m_initial_count; ++i )
		{
			GameObject new_object = (GameObject)UnityEngine.Object.Instantiate( prefab );
			new_object.gameObject.SetActiveRecursively(false);
			if( m_parent != null )
			{
				new_object.transform.parent = m_parent;
			}
			m_pool.Push(new_object);
		}
	}	

	public void repopulate( Component prefab )
	{
		repopulate( prefab.gameObject );
	}

	public GameObject get_prefab()
	{
		return m_prefab;
	}
	
	public bool is_object_prefab_instance( GameObject item )
	{
		// Matching is by name only; Instantiate adds "(Clone)" to the copy's name. Any unrelated
		// object with the same name also matches.
		if( item.name == m_prefab.name ||
			item.name == m_prefab.name + "(Clone)" )
		{
			return true;
		}
		return false;
	}
	
	public bool is_object_prefab_instance( Component item )
	{
		return is_object_prefab_instance( item.gameObject );
	}

	public GameObject get_object()
	{
		lock( m_pool_lock )
		{
			// if the pool is empty, return a new instance of the object.
			if( m_pool.Count == 0 )
			{
				// An overflow instance is not parented to m_parent and is not counted. It only
				// joins the pool when it is returned.
				GameObject new_object = (GameObject)UnityEngine.Object.Instantiate( m_prefab );
				return new_object;
			}
			// return a previously used (and disabled) instance.
			GameObject obj = m_pool.Pop();
			obj.SetActiveRecursively(true);
			return obj;
		}
	}
	
	public T get_component<T>() where T: Component
	{
		return get_object().GetComponent<T>();
	}

	public void return_object( GameObject item )
	{
		if( item == null )
		{
            Debug.LogWarning("cannot return null object to pool");
			return;
		}
		lock( m_pool_lock )
		{
			// A second return of the same object is refused. Otherwise the object would sit in the
			// stack twice and be handed out twice.
			if( m_pool.Contains( item ) == false ) //avoid popping the same object from the pool
			{
				item.SetActiveRecursively(false);
				if( m_parent != null )
				{
					item.transform.parent = m_parent;
				}
				m_pool.Push(item);
			}
			else
			{
				Debug.LogWarning("pool already contains item " + item);
			}
		}
	}

	public void return_object( Component item )
	{
		return_object( item.gameObject );
	}
	
	public int get_count()
	{
		lock( m_pool_lock )
		{
			return m_pool.Count;
		}
	}

	public void destroy_all_objects()
	{ 
		lock( m_pool_lock )
		{
			// Entries destroyed elsewhere, e.g. with their parent, are popped too; destroying them
			// again does nothing.
			while( m_pool.Count > 0 )
			{
				UnityEngine.Object.Destroy( m_pool.Pop() );
			}
		}
	}
}
