/*
 * Base component whose call does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class GenericCallback : MonoBehaviour 
{	
	public virtual void call()
	{
	}
}
