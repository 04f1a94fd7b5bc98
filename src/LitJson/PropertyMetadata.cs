/*
 * Holds one member's reflection info, its type, and whether it is a field.
 */
using System.Reflection;

namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public System.Type       Type;
	}
}
