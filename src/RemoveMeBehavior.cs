/*
 * Destroys its GameObject on Awake when the build does not match a flag set in the inspector; for
 * example, a free-only object goes away in pro builds.
 */
using UnityEngine;


public class RemoveMeBehavior : MonoBehaviour
{
	[SerializeField]
	private bool freeOnly;
	[SerializeField]
	private bool proOnly;
	[SerializeField]
	private bool amazonOnly;
	[SerializeField]
	private bool googleOnly;

	[SerializeField]
	private bool testRemove;

	
	void Awake()
	{
		// testRemove only logs a warning and never destroys anything.
		if(testRemove)
		{
			Debug.LogWarning("RemoveMeBehavior(testRemove) >>> " + gameObject.name + ", Editor Only Behavior");
		}
		
		// Each flag's check is tried in turn, and the first one that fails destroys the object.
		if(freeOnly && Platforms.isPro)
		{
			Destroy(gameObject);			
		}
		else if(proOnly && !Platforms.isPro)
		{
			Destroy(gameObject);			
		}
		else if(amazonOnly && !Platforms.isAmazon)
		{
			Destroy(gameObject);			
		}
		else if(googleOnly && Platforms.isAmazon)
		{
			Destroy(gameObject);			
		}
	}
}
