/*
 * Bit flags, one bit each, so several can be combined with bitwise OR.
 */
using System;

namespace ZALVATIA
{
	[System.Flags]
	public enum ComponentGameObjectFlags
	{
		hasActiveEnabled		= 1 << 0,
		hasActiveDisabled		= 1 << 1,
		hasLayer				= 1 << 2,
		hasTag					= 1 << 3,
		hasStaticEditorFlags	= 1 << 4,
		hasNavMeshLayer			= 1 << 5,
	}
}
