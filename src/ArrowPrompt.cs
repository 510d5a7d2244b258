using System;
using UnityEngine;

[Serializable]
public class	ArrowPrompt : MonoBehaviour {
	[SerializeField] private	GameObject	m_body;
	[SerializeField] private	GameObject	m_arrow;
	[SerializeField] private	TextMesh		m_message;
	[SerializeField] public int	RENDER_QUEUE_TEXT_DEPTH_STEP = 50;//since I wasn't using _Topmost shader with Text Mesh, and when the written text is imported it just inherits it's material in the prefab editor.
	public	int RENDER_QUEUE_CIRCLE_DEPTH_STEP = 100;
	private	int RENDER_QUEUE_START_DEPTH = 150000;
	protected	int RENDER_QUEUE_START_DEPTH2 = 150000;
	private static	int s_num_active_prompts = 0;

	//@EVENT
	public void Awake() {

	}
	
	public	void	display(bool use_arrow) {
		// Each open prompt draws above earlier ones, e.g. the second prompt uses queue 150000 +
		// 100*1 = 150100 and its text 150150.
		int	render_queue_value = RENDER_QUEUE_START_DEPTH + RENDER_QUEUE_CIRCLE_DEPTH_STEP * s_num_active_prompts;
		bool	was_active = is_active();
		
		gameObject.active = true;
		
		m_body.active = true;
		m_body.gameObject.renderer.material.renderQueue = render_queue_value;
		
		if(use_arrow && m_arrow != null) {
			m_arrow.active = true;
			m_arrow.gameObject.renderer.material.renderQueue = render_queue_value;
		}
			
		m_message.gameObject.active = true;
		m_message.gameObject.renderer.material.color = Color.black;
		// Text is drawn one step above its body and arrow so it is never hidden behind them.
		m_message.gameObject.renderer.material.renderQueue = render_queue_value + RENDER_QUEUE_TEXT_DEPTH_STEP;
		
		// Only a prompt that was hidden adds to the count.
		if(!was_active) {
			s_num_active_prompts++;
		}
	}
	
	public bool is_active() {
		return gameObject.active;
	}
	
	public	void	hide(bool destroy) {
		bool	was_active = is_active();
		if(destroy) {
			Destroy(gameObject);
		}
		else {
			gameObject.SetActiveRecursively(false);
		}
		
		// Only a prompt that was showing leaves the count, so hiding twice, or hiding one never
		// shown, changes nothing.
		if(was_active) {
			s_num_active_prompts--;
		}
	}
	
	public void	set_text(string message) {
		// Null or empty text keeps the previous message.
		if( string.IsNullOrEmpty(message) == false ) {
			m_message.text = message;
		}
	}
}
