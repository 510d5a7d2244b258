/*
 * Carries one popup argument as a type tag plus an untyped payload, which the popup's
 * handle_parameter checks and casts according to the tag. Until init runs, the tag stays Default,
 * and PopupWindowBase logs that as uninitialized.
 */
using UnityEngine;

public class PopupWindowParam : ScriptableObject
{
	public enum Type
	{
		Default,
		TransitionStart,
		TransitionEnd,
		DisplayTexture,
		DisplayObject,
		TextMain,
		Collection,
		PuzzleBoard,
		PuzzlePiece,
		ExternalUrl,
		InternalUrl,
	}

	// Member variables.
	Type m_type = Type.Default;
	System.Object m_object;


    // --------------------------------------------------
    // Initialize the parameter.
    // --------------------------------------------------
    public void init(Type param_type, System.Object o)
	{
		m_type = param_type;
		m_object = o;
	}

	public Type get_type()
	{
		return m_type;
	}

	public System.Object get_object()
	{
		return m_object;
	}
}
