/*
 * Names screen aspect ratios as enum members, each with a distinct integer code, and gives
 * AspectOthers the value zero.
 */
using UnityEngine;

// public enum for aspect ratios 
public enum MPTKAspectRatio {
	a_3_x_4				= 34,
	a_4_x_5				= 45,
	a_9_x_16			= 916,
	a_10_x_16			= 1016,
	a_2_x_3				= 23,
	a_3_x_5				= 480800,
	a_600_x_1024	= 6001024,
	a_240_x_320	= 240320,
	a_800_x_1232		= 8001232,
	a_600_x_1004		= 6001004,
	a_720_x_1184		= 7201184,
	
	AspectOthers		= 0
};
