using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UITests : GameTest
{
	// A 100x100 texture: "Image" is 40x20 of it, "Frame" 20x20 with a quarter (5 px) border.
	static UIAtlas Atlas() {
		Material material = new Material( (Shader)null );
		material.mainTexture = new Texture2D( 100, 100 );
		return Make<UIAtlas>( "Atlas", a => {
			a.material = material;
			a.sprites = new List<UIAtlas.SpriteInfo> {
				new UIAtlas.SpriteInfo { name = "Image", uvs = new UIAtlas.SpriteUVs { width = 0.4f, height = 0.2f } },
				new UIAtlas.SpriteInfo { name = "Frame", uvs = new UIAtlas.SpriteUVs { width = 0.2f, height = 0.2f }, border = new Vector4( 0.25f, 0.25f, 0.25f, 0.25f ) },
			};
		} );
	}

	// Root > grid (top left) > stack > [text "ABC", border "Frame" > image "Image"].
	[Fact]
	public void RootMeasuresAndArrangesItsTree() {
		UIAtlas atlas = Atlas();
		UIFont font = Make<UIFont>( "Font", f => {
			f.material = new Material( (Shader)null );
			f.fontInformation.lineHeight = 16f;
			foreach( char c in "ABC" ) { f.fontInformation.chars.Add( new UIFont.CharInformation { id = c, advanceX = 10, w = 10 } ); }
		} );
		UIFontStyle style = Make<UIFontStyle>( "Style", s => s.font = font );

		UIRoot root = Make<UIRoot>( "Menu" );
		root.gameObject.SetActive( false );
		UIGrid grid = Make<UIGrid>( "Grid", g => { g.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left; g.VerticalAlignment = UIElement.VerticalAlignmentType.Top; }, root.transform );
		UIStackPanel stack = Make<UIStackPanel>( "Stack", null, grid.transform );
		UITextBlock text = Make<UITextBlock>( "Text", t => { t.FontStyle = style; t.Text = "ABC"; }, stack.transform );
		UIBorder border = Make<UIBorder>( "Border", b => { b.Type = UIBorder.BorderType.NineSlice; b.Atlas = atlas; b.AtlasSprite = "Frame"; b.SetBorderFromSprite = true; }, stack.transform );
		UIImage image = Make<UIImage>( "Image", i => { i.Type = UIImage.ImageType.Atlas; i.Atlas = atlas; i.AtlasSprite = "Image"; i.Width = 40f; i.Height = 20f; }, border.transform );
		root.gameObject.SetActive( true );
		Frames( 1 );
		Assert.Equal( new UIElement.Size( 50f, 46f ), stack.DesiredSize );
		Assert.Equal( new UIElement.Size( 50f, 46f ), grid.RenderSize );
		Assert.Equal( new UIElement.Size( 50f, 16f ), text.RenderSize );
		Assert.Equal( new Rect( 0f, 16f, 50f, 30f ), UIUtility.CalculateRenderRect( border ) );
		Assert.Equal( new Rect( 5f, 21f, 40f, 20f ), UIUtility.CalculateRenderRect( image ) );
		Assert.Equal( new Vector3( 5f, -5f, 0f ), image.transform.localPosition );

		// A longer text is laid out again through the queues; a collapsed element takes no space.
		text.Text = "ABCABC";
		Frames( 1 );
		Assert.Equal( new Rect( 0f, 16f, 60f, 30f ), UIUtility.CalculateRenderRect( border ) );
		Assert.Equal( new Rect( 10f, 21f, 40f, 20f ), UIUtility.CalculateRenderRect( image ) );
		text.Visibility = UIElement.VisibilityType.Collapsed;
		Frames( 1 );
		Assert.Equal( new Rect( 0f, 0f, 50f, 30f ), UIUtility.CalculateRenderRect( border ) );

		// A decomposed text gives each wrapped line its own block, a one-letter line too.
		UITextBlock lines = Make<UITextBlock>( "Lines", t => { t.FontStyle = style; t.Decompose = true; t.Width = 30f; t.Text = "ABC A"; }, stack.transform );
		Frames( 1 );
		Assert.Equal( new[] { "ABC", "A" }, lines.GetComponentInChildren<UIStackPanel>().Children.ConvertAll( c => ( (UITextBlock)c ).Text ) );

		// A border drawn with a material takes a new image material at once.
		border.Type = UIBorder.BorderType.Material;
		border.ImageMaterial = new Material( (Shader)null ) { name = "Wood" };
		Frames( 1 );
		border.ImageMaterial = new Material( (Shader)null ) { name = "Stone" };
		Frames( 1 );
		Assert.Equal( "Stone", border.GetComponent<MeshRenderer>().sharedMaterial.name );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	// A scroll bar's thumb is sliced by its own sprite's border, and a clipped radial fill, a
	// reversed one too, is cut slice by slice, so it keeps its notch.
	[Fact]
	public void BarsAndClippedFillsKeepTheirSpriteShapes() {
		UIAtlas atlas = Atlas();
		UIRoot root = Make<UIRoot>( "Menu" );
		UIScrollViewer list = Make<UIScrollViewer>( "List", s => { s.Width = 100f; s.Height = 100f; s.Atlas = atlas; s.VerticalBackground = "Image"; s.VerticalSlider = "Frame"; }, root.transform );
		Make<UIImage>( "Content", i => { i.Width = 60f; i.Height = 400f; }, list.transform );
		UIButton clip = Button( "Clip", root );
		clip.ClipContents = true;
		clip.ClipBorder.bottom = 42;
		UIImage fill = Make<UIImage>( "Fill", i => { i.Type = UIImage.ImageType.Atlas; i.Atlas = atlas; i.AtlasSprite = "Image"; i.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left; i.VerticalAlignment = UIElement.VerticalAlignmentType.Top; i.Width = 40f; i.Height = 20f; i.FillType = UIElement.FillDirectionType.RadialReverse; i.FillAmount = 0.875f; }, clip.transform );
		Frames( 1 );
		Mesh bars = list.GetComponent<MeshFilter>().mesh;
		Assert.Equal( new[] { 60f, 80f, 85f, 95f, 100f }, new SortedSet<float>( System.Array.ConvertAll( bars.vertices, v => v.x ) ) );
		// The top 8 rows of a 40x20 fill short of one eighth: 320 less a notch of 96.
		Mesh mesh = fill.GetComponent<MeshFilter>().mesh;
		float area = 0f;
		for( int i = 0; i < mesh.triangles.Length; i += 3 ) {
			Vector3 a = mesh.vertices[mesh.triangles[i]], b = mesh.vertices[mesh.triangles[i + 1]], c = mesh.vertices[mesh.triangles[i + 2]];
			area += Mathf.Abs( ( b.x - a.x ) * ( c.y - a.y ) - ( b.y - a.y ) * ( c.x - a.x ) ) / 2f;
		}
		Assert.Equal( 224f, area, 0.01f );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}

	static UIButton Button( string name, UIRoot root ) {
		return Make<UIButton>( name, b => {
			b.Width = 100f;
			b.Height = 50f;
			b.HorizontalAlignment = UIElement.HorizontalAlignmentType.Left;
			b.VerticalAlignment = UIElement.VerticalAlignmentType.Top;
		}, root.transform );
	}

	// The menus hook a button through MenuLogicMode: its press grows it and its release restores it.
	[Fact]
	public void ATouchClicksAndReleasesAButtonUnlessAModalRootIsShown() {
		UIRoot root = Make<UIRoot>( "Menu" );
		UIButton play = Button( "ButtonPlay", root );
		int clicks = 0, releases = 0;
		MenuLogicMode mode = new MenuLogicMode { uiRoot = root.gameObject };
		mode.AddButtonMapping( ref play, "ButtonPlay", c => clicks++, c => releases++ );
		Frames( 1 );

		Touch( 50f, 25f, TouchPhase.Began );
		Assert.Equal( 1, clicks );
		Assert.Equal( new Vector2( 1.1f, 1.1f ), play.Scale );
		Touch( 60f, 200f, TouchPhase.Moved );
		Touch( 60f, 200f, TouchPhase.Ended );
		Assert.Equal( 1, releases );
		Assert.Equal( new Vector2( 1f, 1f ), play.Scale );

		// A press outside does nothing, nor does sliding onto the button.
		Touch( 50f, 100f, TouchPhase.Began );
		Touch( 50f, 25f, TouchPhase.Moved );
		Touch( 50f, 25f, TouchPhase.Ended );
		Assert.Equal( 1, clicks );
		Assert.Equal( 1, releases );

		// While a modal root is shown only its own buttons answer.
		UIRoot dialog = Make<UIRoot>( "Dialog", r => r.Modal = true );
		UIButton ok = Button( "ButtonOK", dialog );
		int oks = 0;
		ok.onClickEvent += c => oks++;
		Frames( 1 );
		Touch( 50f, 25f, TouchPhase.Began );
		Touch( 50f, 25f, TouchPhase.Ended );
		Assert.Equal( 1, clicks );
		Assert.Equal( 1, oks );
		dialog.gameObject.SetActive( false );
		Touch( 50f, 25f, TouchPhase.Began );
		Assert.Equal( 2, clicks );
		Assert.DoesNotContain( "Error: ", Log.ToString() );
	}
}
