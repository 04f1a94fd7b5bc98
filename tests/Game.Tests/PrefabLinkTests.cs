/*
 * Checks that a PrefabLink rebuilds a copy of an inactive template on Awake and applies the
 * changes stored in its tables. The tables find one another by index and by string hash. Component
 * entries name a template object by the hash of its name and a type by the hash of the type name.
 * Field entries name a component by its index and a field path by the hash of a pooled string, and
 * they carry each value as raw bits.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZALVATIA;

public class PrefabLinkTests : GameTest
{
	/// <summary>
	/// Reinterprets the float's bits as an int because valueData holds the field's raw bits; a
	/// plain cast of 1f would give a different int.
	/// </summary>
	static int Bits( float value ) {
		return BitConverter.SingleToInt32Bits( value );
	}

	// A scene's link to a template whose Body holds a positioner: its stored changes are applied on
	// Awake, past a component that was removed, into struct fields, and an extra object is placed
	// on Body at its own local place.
	[Fact]
	public void AwakeBuildsTheCopyWithItsChanges() {
		GameObject template = new GameObject( "Template" );
		GameObject body = Child( "Body", template.transform, typeof(HUD_3DHUDPositioner) );
		body.transform.localPosition = new Vector3( 5f, 0f, 0f );
		// Inactive, so the template's own components never wake; only the copy made from it runs.
		template.SetActive( false );
		GameObject extra = new GameObject( "Extra" );
		extra.transform.localPosition = new Vector3( 0f, 1f, 0f );
		string type = typeof(HUD_3DHUDPositioner).AssemblyQualifiedName;
		string[] strings = { type, "zOffset", "vOverlapAdjust.y", "HUDbounds.m_Center.y" };
		// The root link's own hash: the seed alone.
		int root = (int)Helper.MM3Finalization( 0x561CCD1B, 0 );
		PrefabLink link = Make<PrefabLink>( "Link", l => {
			// The field is non-public, so it is set through reflection.
			typeof(PrefabLink).GetField( "prefabLink", BindingFlags.NonPublic | BindingFlags.Instance ).SetValue( l, template );
			l.stringPool = strings;
			// Entry 0 names an object the template lacks, so field entries with componentIndex 0,
			// such as zOffset = 9, must be passed over. Entry 1 points at Body, where the 1f, 2f
			// and 3f land, including inside the two struct fields.
			l.prefabComponentInfo = new[] {
				new PrefabComponentInfo { prefabLinkHash = root, prefabGuid = "Removed".GetHashCode(), typeReference = type.GetHashCode() },
				new PrefabComponentInfo { prefabLinkHash = root, prefabGuid = "Body".GetHashCode(), typeReference = type.GetHashCode() } };
			l.componentFieldInfo = new[] {
				new ComponentFieldInfo { componentIndex = 0, propertyPathReference = strings[1].GetHashCode(), valueData = Bits( 9f ) },
				new ComponentFieldInfo { componentIndex = 1, propertyPathReference = strings[1].GetHashCode(), valueData = Bits( 1f ) },
				new ComponentFieldInfo { componentIndex = 1, propertyPathReference = strings[2].GetHashCode(), valueData = Bits( 2f ) },
				new ComponentFieldInfo { componentIndex = 1, propertyPathReference = strings[3].GetHashCode(), valueData = Bits( 3f ) } };
			l.componentPropertyInfo = new ComponentPropertyInfo[0];
			l.componentGameObjectInfo = new ComponentGameObjectInfo[0];
			l.prefabGameObjectInfo = new[] { new PrefabGameObjectInfo { prefabLinkHash = root, prefabGuid = "Body".GetHashCode(), gameObject = extra } };
		} );
		// The template has one child, so child 0 of the instance is the copy of Body.
		Transform copy = link.PrefabInstance.transform.GetChild( 0 );
		HUD_3DHUDPositioner positioner = copy.GetComponent<HUD_3DHUDPositioner>();
		Assert.Equal( 1f, positioner.zOffset );
		Assert.Equal( 2f, positioner.vOverlapAdjust.y );
		Assert.Equal( 3f, positioner.HUDbounds.center.y );
		Assert.Equal( "Extra", copy.GetChild( 0 ).name );
		// Vector3 == allows a tiny tolerance, unlike an exact Assert.Equal.
		Assert.True( copy.GetChild( 0 ).localPosition == new Vector3( 0f, 1f, 0f ) );
		Assert.False( link.ContainsGameObject( link.gameObject ) );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
