/*
 * Serializable pair of a Platform and the float value used on it.
 */
using System;
using UnityEngine;


[Serializable]
public class PlatformSpecificValueFloat
{
	[SerializeField]
	public Platform m_Platform;
	[SerializeField]
	public float m_value;
}
