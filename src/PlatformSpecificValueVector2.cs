/*
 * Serializable pair of a Platform and the Vector2 value used on it.
 */
using System;
using UnityEngine;


[Serializable]
public class PlatformSpecificValueVector2
{
	[SerializeField]
	public Platform m_Platform;
	[SerializeField]
	public Vector2 m_value;
}
