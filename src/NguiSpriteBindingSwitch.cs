/*
 * Swaps a UISprite's sprite name to follow a bound int or bool property found through the NData
 * context. Awake creates an empty slot for each of the two types and caches the sprite.
 * UpdateBinding unsubscribes the old property, looks up both types at Path, subscribes to
 * whichever are found and applies once. OnChange turns the value into an index into the serialized
 * name list.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


[Serializable]
[AddComponentMenu("NGUI/NData/Sprite Binding Switch (GC)")]
public class NguiSpriteBindingSwitch : NguiBinding {

	[SerializeField]
	private string[] m_sprite_names;
	
	private UISprite m_ui_sprite_receiver;
    /// <summary>
    /// The keys are always int and bool, added in Awake; a null value means no property of that
    /// type is bound.
    /// </summary>
    private readonly Dictionary<Type, EZData.Property> m_properties = new Dictionary<Type, EZData.Property>();


	public override void Awake()
	{
		base.Awake();
        m_properties.Add(typeof(int), null);
        m_properties.Add(typeof(bool), null);
		m_ui_sprite_receiver = gameObject.GetComponent<UISprite>();
	}
	
	public override void Start()
	{
		base.Start();
	}


    public override void UpdateBinding()
    {
        // first, remove previous property if it exists
        foreach (KeyValuePair<Type, EZData.Property> entry in m_properties)
        {
            if (entry.Value != null)
            {
                entry.Value.OnChange -= OnChange;
                m_properties[entry.Key] = null;
                break;
            }
        }

        // second, add new property
        var gui_context = GetContext();
        if (gui_context == null)
        {
            Debug.LogWarning("NguiSpriteBindingSwitch.UpdateBinding - context is null");
            return;
        }
        // Both lookups run every time, and either may come back null.
        m_properties[typeof(int)] = gui_context.FindProperty<int>(Path, this);
        m_properties[typeof(bool)] = gui_context.FindProperty<bool>(Path, this);

        // third, add change event
        foreach (KeyValuePair<Type, EZData.Property> entry in m_properties)
        {
            if (entry.Value != null)
            {
                entry.Value.OnChange += OnChange;
            }
        }

        OnChange();
    }


	
	public void OnChange()
	{
        int value_int = 0;

        if (m_properties[typeof(int)] != null)
        {
            value_int = ((EZData.Property<int>)m_properties[typeof(int)]).GetValue();
        }
        // When both are bound, the bool overrides the int: true picks index 1 and false picks
        // index 0.
        if (m_properties[typeof(bool)] != null)
        {
            var value_bool = ((EZData.Property<bool>)m_properties[typeof(bool)]).GetValue();
            value_int = (value_bool == true) ? 1 : 0;
        }

		// An index at or past the end of m_sprite_names leaves the sprite unchanged; with two
		// names, a value of 2 does nothing.
		if (m_ui_sprite_receiver != null && value_int < m_sprite_names.Length)
		{
			m_ui_sprite_receiver.spriteName = MakeSpriteName(m_sprite_names[value_int]);
		}
	}


    /// <summary>
    /// Subclasses can override this to change the configured name before it is assigned; the base
    /// version returns it unchanged.
    /// </summary>
    protected virtual string MakeSpriteName(string value)
	{
		return value;
	}
}
