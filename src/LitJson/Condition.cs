/*
 * Internal enum of five JSON condition values, usable only inside this assembly.
 */
namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
