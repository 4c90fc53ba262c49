/*
 * Bit flags naming basic field types, so several can be combined in one value.
 */
using System;

namespace GameDataEditor
{
	[Flags]
	public enum BasicFieldType
	{
		Undefined		= 0,
		Bool 			= 1 << 0,
		Int 			= 1 << 1,
		Float 			= 1 << 2,
		String 			= 1 << 3,
		Vector2 		= 1 << 4,
		Vector3			= 1 << 5,
		Vector4			= 1 << 6,
		Color 			= 1 << 7,
	}
}
