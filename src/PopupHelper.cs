/*
 * Shows a popup by moving it under a newly created parent object, growing that parent from a tiny
 * scale to full size, holding it there, then hiding the popup and destroying the parent.
 * show_popup_expanding rejects a null popup or one that is already animating, and otherwise starts
 * one coroutine for that popup. m_active_popups is the only shared state: the coroutine adds the
 * popup before it grows and removes it after the hold. Awake registers the instance in State so
 * other code can call the two collected-item shortcuts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupHelper : MonoBehaviour
{
	private const string POPUP_PARENT_GAME_OBJECT_NAME = "popup_parent";
	private const float DEFAULT_SCALE_INCREASE_TOTAL_TIME = 0.25f;
	private const float DEFAULT_LINGERING_TOTAL_TIME = 1.0f;
	private static readonly Vector3 MINIMUM_POPUP_SCALE = new Vector3(0.01f, 0.01f, 0.01f);
	
	[SerializeField] private GameObject m_dozer_dollar_collected_popup;
	[SerializeField] private GameObject m_puzzle_piece_collected_popup;
	
	/// <summary>
	/// Holds popups that are mid-animation, so a second request for the same object is ignored
	/// until its coroutine finishes.
	/// </summary>
	private List<GameObject> m_active_popups = new List<GameObject>();
	
	public void Awake()
	{
		State.popup_helper_script = this;
	}
	private void validity_checks()
	{
	}
	public void Start()
	{
		validity_checks();
	}
	
	public void show_popup_expanding(GameObject popup_object)
	{
		if (!popup_object) {
			Debug.LogError("popup_object is null");
			return;
		}
		if (is_popup_showing(popup_object)) {
			return;
		}
		StartCoroutine(show_popup_expanding_coroutine(popup_object, DEFAULT_SCALE_INCREASE_TOTAL_TIME, DEFAULT_LINGERING_TOTAL_TIME));
	}
	public bool is_popup_showing(GameObject popup_object)
	{
		if (!popup_object) {
			return false;
		}
		for (int i = 0; i < m_active_popups.Count; i++) {
			// The truth check skips entries whose object Unity has already destroyed.
			if (m_active_popups[i] && (m_active_popups[i] == popup_object)) {
				return true;
			}
		}
		return false;
	}
	private IEnumerator show_popup_expanding_coroutine(GameObject popup_object, float duration_of_growth, float duration_of_full_size)
	{
		GameObject popup_parent = new GameObject(POPUP_PARENT_GAME_OBJECT_NAME);
		if (!popup_parent) {
			Debug.LogError("popup_parent is null");
			yield break;
		}
		Transform popup_parent_transform = popup_parent.transform;
		popup_parent_transform.parent = transform;
		popup_parent_transform.localPosition = Vector3.zero;
		// The popup keeps its own scale when it is reparented, so the parent's scale alone drives
		// the grow effect.
		UnityHelper.set_parent_preserve_scale(popup_object.transform, popup_parent_transform);
		popup_object.SetActiveRecursively(true);
		m_active_popups.Add(popup_object);
		
		popup_parent_transform.localScale = MINIMUM_POPUP_SCALE;
		// The step is fixed from the frame time when the coroutine starts, and each step waits
		// 0.01 s; with a 0.02 s frame and 0.25 s growth, each step adds 0.08, so the scale goes
		// 0.01, 0.09 and so on, and passes 1 after 13 steps.
		float growth_rate = Time.deltaTime / duration_of_growth;
		while (popup_parent_transform.localScale.x < 1.0f) {
			popup_parent_transform.localScale += new Vector3(growth_rate, growth_rate, growth_rate);
			yield return new WaitForSeconds(0.01f);
		}
		// The last step usually overshoots, so the scale is set back to exactly 1.
		popup_parent_transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		if (duration_of_full_size > 0.0f) {
			yield return new WaitForSeconds(duration_of_full_size);
		}
		
		m_active_popups.Remove(popup_object);
		popup_object.SetActiveRecursively(false);
		// The popup is moved under the main camera before the parent is destroyed, so destroying
		// the parent does not also destroy the popup.
		UnityHelper.set_parent_preserve_scale(popup_object.transform, Camera.main.transform);
		Destroy(popup_parent);
	}
	
	public void show_ride_puzzle_piece_popup() {
		show_popup_expanding(m_puzzle_piece_collected_popup);
	}
	public void show_dozer_dollar_popup() {
		show_popup_expanding(m_dozer_dollar_collected_popup);
	}
}
