/*
 * On the first collision, plays two sounds, shakes the spawner and applies an impulse plus random
 * torque to each other rigidbody within 0.4 units. Pieces tagged Trinket or Puzzle are pushed
 * toward the ExplodeTargetForTrinkets object, and everything else is blown outward and upward. One
 * second later the object moves to layer 2, the floor explosion object is destroyed and this
 * component removes itself.
 */
using UnityEngine;
using System.Collections;

public class RidePieceEffect : MonoBehaviour
{
	private const float SOUND_EFFECT_DELAY_SECONDS = 0.25f;
	private const int SHAKE_LEVEL = 1;
	private bool m_exploded = false;
	private float m_radius = 0.4f;
	private float m_power = 2f;
	private float m_power_prize_kick = 10f;
	private float m_upward_modifier = 1.6f;
	/// <summary>
	/// Keyed by GameObject instance id, so an object with several colliders inside the sphere is
	/// pushed only once.
	/// </summary>
	private Hashtable m_hash_table = new Hashtable();
	
	private void apply_effect()
	{
		Vector3 explosion_pos = transform.position;
		Collider[] colliders = Physics.OverlapSphere( explosion_pos, m_radius );

		Vector3 impulse_dir;
		GameObject explode_target = GameObject.Find( "ExplodeTargetForTrinkets" );
		if(!explode_target)
		{
			Debug.LogError("No explode target. This is very bad.");
		}
		foreach (Collider c in colliders)
		{
			if (!c || !c.rigidbody)
			{
				continue;
			}
			if( c.gameObject == gameObject )
			{
				continue;
			}
			if( m_hash_table.ContainsKey( c.gameObject.GetInstanceID()) )
			{
				continue;
			}
			else
			{
				m_hash_table.Add( c.gameObject.GetInstanceID(), 0 );
			}
			
			if( c.gameObject.tag == "Trinket" || c.gameObject.tag == "Puzzle")
			{
				if( !explode_target )
				{
					continue;
				}
				impulse_dir = explode_target.transform.position - c.transform.position;
				impulse_dir.Normalize();
				impulse_dir *= m_power_prize_kick;
				
				// Mass is set to 1 before the force is added, so an impulse of 10 changes velocity
				// by 10.
				c.rigidbody.mass = 1;
				c.rigidbody.drag = 2;
			}
			else
			{
				impulse_dir = c.gameObject.transform.position - gameObject.transform.position;
				impulse_dir.y += m_upward_modifier;
				// Normalised after the upward offset is added, so the push always has magnitude 2
				// and leans upward.
				impulse_dir = impulse_dir / impulse_dir.magnitude;
				impulse_dir *= m_power;
			}
			
			c.rigidbody.AddTorque( Random.Range(-80f,80f), Random.Range(-80f,80f), Random.Range(-80f,80f) );
			impulse_dir = adjust_impulse(impulse_dir);
			c.rigidbody.AddForce( impulse_dir, ForceMode.Impulse );
		}
		
		StartCoroutine( wait_and_clean_up_coroutine() );
	}
	
	/// <summary>
	/// Makes sure no impulse is too small.
	/// </summary>
	/// <returns>The impulse.</returns>
	/// <param name="impulse">Impulse.</param>
	private Vector3 adjust_impulse( Vector3 impulse )
	{
		// An x or z component strictly between 0 and ±0.5 is pushed out by 0.5, so 0.2 becomes 0.7
		// and -0.3 becomes -0.8. Zero components and y are left unchanged.
		if( impulse.x < 0.5f && impulse.x > 0f )
		{
			impulse.x += 0.5f;
		}
		if( impulse.x > -0.5f && impulse.x < 0f )
		{
			impulse.x -= 0.5f;
		}
		if( impulse.z < 0.5f && impulse.z > 0 )
		{
			impulse.z += 0.5f;
		}
		if( impulse.z > -0.5f && impulse.z < 0f )
		{
			impulse.z -= 0.5f;
		}
		return impulse;
	}
	
	public void OnCollisionEnter( Collision collision )
	{
		if( m_exploded )
		{
			return;
		}
		// Set before the effects run, so later collisions during the one-second wait are ignored.
		m_exploded = true;

		State.sound_script.play_collision_sfx( "giant_coin_landing" );
		State.sound_script.play_collision_sfx_with_delay("many_coins_clanging", SOUND_EFFECT_DELAY_SECONDS);
		apply_effect();
		State.spawner_script.do_shake( SHAKE_LEVEL );
	}
	
	private IEnumerator wait_and_clean_up_coroutine()
	{
		yield return new WaitForSeconds(1f);
		
		gameObject.layer = 2; //Ignore Raycast
		Destroy( GameObject.Find( "MBP_Floor_Explosion" ) );
		
		m_hash_table.Clear();
		Destroy( this );
	}
}
