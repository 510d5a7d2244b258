/*
 * Each frame that has a listener and at least one touch, it raycasts from the main camera through
 * the first touch, up to 100 units. It then broadcasts the hit object, the world hit point, the
 * screen position and the touch phase.
 */
using System;
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static event Action<GameObject, Vector3, Vector2, TouchPhase> on_game_object_touched_event;
	private const float RAY_CAST_DISTANCE = 100f;

	private void Update()
	{
		if (on_game_object_touched_event == null)
		{
			return;
		}

		if (get_touch_count() == 0)
		{
			return;
		}

		GameObject touched_game_object = null;
		Vector3 touched_position_in_world = Vector3.zero;
		Vector2 touch_position = get_touch_position();

		Ray ray = Camera.main.ScreenPointToRay(touch_position);
		RaycastHit ray_out;
		if (Physics.Raycast(ray, out ray_out, RAY_CAST_DISTANCE))
		{
			touched_position_in_world = ray_out.point;
			touched_game_object = ray_out.collider.gameObject;
		}

		// Listeners still get the event when nothing is hit, with a null object and Vector3.zero.
		on_game_object_touched_event(touched_game_object, touched_position_in_world, touch_position, get_touch_phase());
	}

	private Vector2 get_touch_position(int touch_index = 0)
	{
		return Input.GetTouch(touch_index).position;
	}

	private TouchPhase get_touch_phase(int touch_index = 0)
	{
		return Input.GetTouch(touch_index).phase;
	}

	private int get_touch_count()
	{
		return Input.touchCount;
	}
}
