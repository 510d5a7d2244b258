using UnityEngine;

/// <summary>
/// Base class for button handlers. The empty default means a component without an override ignores
/// presses.
/// </summary>
public class ButtonCallback : MonoBehaviour 
{
    // override in a derived class to get button press
    public virtual void button_up(GameObject touched_object)
    {
    }
}
