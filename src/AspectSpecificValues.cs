/*
 * Serializable pairs tying one float or Vector2 value to an MPTKAspectRatio, editable in the
 * Inspector.
 */
using UnityEngine;

[System.Serializable]
public class AspectSpecificValueFloat
{
    [SerializeField] public MPTKAspectRatio m_aspect_ratio;
    [SerializeField] public float m_value;
}

[System.Serializable]
public class AspectSpecificValueVector2
{
    [SerializeField] public MPTKAspectRatio m_aspect_ratio;
    [SerializeField] public Vector2 m_value;
}
