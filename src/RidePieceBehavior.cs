/*
 * Every second, retunes the attached rigidbody from its world z position. Mass interpolates
 * linearly from 17 at the start z to 6 at the end z, continuing past both ends but never dropping
 * below 0.1. Angular drag steps from 15 to 5 once z falls below the drag end position.
 */
using UnityEngine;
using System.Collections;

public class RidePieceBehavior : MonoBehaviour
{
	private const float MASS_START_POSITION = 0.0898982f;
	private const float MASS_END_POSITION = -2.011883f;
	private const float STARTING_MASS = 17f;
	private const float ENDING_MASS = 6f;
	private const float DRAG_ENDING_POSITION = -1.798442f;
	private const float ANGULAR_DRAG_START = 15f;
	private const float ANGULAR_DRAG_END = 5f;
	private Transform trans;
	
	private void Start()
	{
		trans = gameObject.transform;
		StartCoroutine( update_physics_properties_coroutine() );
	}
	
	private IEnumerator update_physics_properties_coroutine()
	{
		while( true )
		{
			yield return new WaitForSeconds(1f);
			
			// A missing rigidbody is logged every second while the loop keeps running.
			if( !rigidbody )
			{
				Debug.LogError("rigidbody is null");
			}
			else
			{
				rigidbody.mass = CalculateMass( trans.position.z, MASS_START_POSITION, MASS_END_POSITION, STARTING_MASS, ENDING_MASS );
				rigidbody.angularDrag = CalculateAngularDrag( trans.position.z, DRAG_ENDING_POSITION, ANGULAR_DRAG_START, ANGULAR_DRAG_END );
			}
		}
	}
	
	private float CalculateMass( float currentPos, float startingPos, float endingPos, float startingMass, float endingMass )
	{
		// At z -1.0, progress is about 1.0899 / 2.1018 ≈ 0.519, so mass is 17 − 0.519 × 11 ≈
		// 11.30. Beyond the start z, progress goes negative and mass rises above 17.
		float progress = (currentPos - startingPos) / (endingPos - startingPos);
		return Mathf.Clamp( startingMass + progress * (endingMass - startingMass), 0.1f, float.PositiveInfinity );
	}
	
	private float CalculateAngularDrag( float currentPos, float endingPosForDrag, float startingAngDrag, float endingAngDrag )
	{
		return currentPos >= endingPosForDrag ? startingAngDrag : endingAngDrag;
	}
}
