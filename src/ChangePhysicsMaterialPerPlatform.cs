/*
 * Swaps in a platform-specific physics material once at startup, then removes itself. All assigned
 * colliders get it; with none assigned, this object's own collider does; on any platform besides
 * Android, iPhone or iPad nothing changes.
 */
using UnityEngine;

public class ChangePhysicsMaterialPerPlatform : MonoBehaviour 
{
    [SerializeField] PhysicMaterial iPhonePhysicsMaterial;
    [SerializeField] PhysicMaterial iPadPhysicsMaterial;
    [SerializeField] PhysicMaterial androidPhysicsMaterial;
    [SerializeField] Collider[] colliders;

	private void Awake() 
    {
        // Returning here skips the Destroy below, so the component stays attached.
        if(!collider)
        {
            Debug.LogError("no collider");
            return;
        }

        // An empty array falls back to the collider on this GameObject.
        if(colliders.Length > 0)
        {
            foreach(Collider co in colliders)
            {
                if( Platforms.platform == Platform.Android )
                {
                    co.material = androidPhysicsMaterial;
                }
                else if( Platforms.platform == Platform.iPhone )
                {
                    co.material = iPhonePhysicsMaterial;
                }
                else if( Platforms.platform == Platform.iPad )
                {
                    co.material = iPadPhysicsMaterial;
                }
            }
        }
        else
        {
            if( Platforms.platform == Platform.Android )
            {
                collider.material = androidPhysicsMaterial;
            }
            else if( Platforms.platform == Platform.iPhone )
            {
                collider.material = iPhonePhysicsMaterial;
            }
            else if( Platforms.platform == Platform.iPad )
            {
                collider.material = iPadPhysicsMaterial;
            }
        }

		// Only this component is removed; the GameObject and its colliders stay.
		Destroy(this);
	}
}
