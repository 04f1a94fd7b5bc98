/*
 * Draws one textured rectangle as a Unity mesh. Its pixels come either from a named sprite region
 * of a UIAtlas or from the main texture of a material, depending on Type. Every property setter
 * stores the new value and raises a named change notification, and the static constructor maps
 * each name to the invalidation flags or shadow handler that make the element re-measure,
 * re-arrange or rebuild. Measuring and arranging both size the element from the source texture's
 * pixel size scaled by the stretch settings. BuildMesh then builds the mesh from the arranged size
 * and pivot, optionally clipping it against the UIManager's current clip polygon and cutting it
 * with a linear or radial fill, and finally tints a private copy of the source material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZALVATIA;

public sealed class UIImage : UIElement
{
	#region Serializable Fields
	
	[SerializeField]
	protected ImageType type;
	
	/// <summary>
	/// When the atlas lookup for this name returns null, measuring yields a zero size and BuildMesh
	/// leaves every UV at zero.
	/// </summary>
	[SerializeField]
	protected string atlasSprite = string.Empty;
	
	[SerializeField]
	protected UIAtlas atlas;
	
	/// <summary>
	/// Read only when type is Material; its main texture sets the natural size, and it is the
	/// material BuildMesh copies and tints.
	/// </summary>
	[SerializeField]
	protected Material imageMaterial;
	
	[SerializeField] 
	protected UIContent.Stretch stretch = UIContent.Stretch.Uniform;
	
	[SerializeField]
	protected UIContent.StretchDirection stretchDirection = UIContent.StretchDirection.Both;
	
	[SerializeField]
	protected Color tintColour = Color.white;
	
	/// <summary>
	/// Public, so it can be written directly, but a direct write skips NotifyPropertyChanged and so
	/// triggers no mesh invalidation; the FillType property does.
	/// </summary>
	[SerializeField] 
	public FillDirectionType fillType = FillDirectionType.None;
	
	/// <summary>
	/// Each 0.125 of this adds one 45-degree wedge to the radial fill; the linear fills clamp it to
	/// 0..1 first.
	/// </summary>
	[SerializeField] 
	public float fillAmount = 1.0f;
	
	/// <summary>
	/// Copied onto the MeshRenderer only when BuildMesh first caches the renderer; later changes go
	/// through the CastShadows handler registered in the static constructor.
	/// </summary>
	[SerializeField]
	protected bool castShadows = false;
	
	[SerializeField]
	protected bool receiveShadows = false;
	
	#endregion
	
	#region Rendering Variables
	
	/// <summary>
	/// Created lazily by BuildMesh and owned by this component, so OnDestroy destroys it.
	/// </summary>
	private Mesh mesh;
	
	private MeshFilter meshFilter;
	
	private MeshRenderer meshRenderer;
	
	/// <summary>
	/// Private copy of the atlas or image material that carries this image's tint and keyword
	/// changes, so tinting never alters the shared source; it is replaced when the source name
	/// changes and destroyed on teardown or when ImageMaterial is cleared.
	/// </summary>
	private Material material;
	
	/// <summary>
	/// Reused between unclipped builds: entries 0 and 1 sit on the renderTransformBottom row, 2 and
	/// 3 on the renderTransformTop row, left before right.
	/// </summary>
	private Vector3[] meshVertices = new Vector3[4];
	
	/// <summary>
	/// Two triangles over that vertex order that share the 1-2 diagonal; static and shared by every
	/// UIImage, so it must not be modified, which is why the linear fills clone it.
	/// </summary>
	private static int[] meshTriangles = { 0, 1, 2, 3, 2, 1 };
	
	#endregion
	
	#region Mutators
	
	/// <summary>
	/// Runs once for the type. Each subscription is keyed by the same string its setter passes to
	/// NotifyPropertyChanged, so the two strings must match. Source changes (Atlas, AtlasSprite,
	/// ImageMaterial) request GenerateContent, Type and TintColour request BuildContent, the
	/// stretch settings request Arrange, and the fill settings only rebuild the mesh.
	/// </summary>
	static UIImage()
	{
		new PropertyChangedSubscriber<UIImage>("Type").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.BuildContent); });
		
		new PropertyChangedSubscriber<UIImage>("Atlas").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.GenerateContent); });
			
		new PropertyChangedSubscriber<UIImage>("AtlasSprite").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.GenerateContent); });
		
		new PropertyChangedSubscriber<UIImage>("Stretch").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Arrange); });
			
		new PropertyChangedSubscriber<UIImage>("StretchDirection").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.Arrange); });
			
		new PropertyChangedSubscriber<UIImage>("ImageMaterial").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.GenerateContent); });
		
		new PropertyChangedSubscriber<UIImage>("TintColour").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh | UIElement.InvalidateFlags.BuildContent); });
		
		new PropertyChangedSubscriber<UIImage>("CastShadows")
			.Do(x => { x.OnCastShadowsChanged(x.CastShadows); });		
			
		new PropertyChangedSubscriber<UIImage>("ReceiveShadows")
			.Do(x => { x.OnReceiveShadowsChanged(x.ReceiveShadows); });

		new PropertyChangedSubscriber<UIImage>("FillType").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh); });
			
		new PropertyChangedSubscriber<UIImage>("FillAmount").Do(
			x => { x.Invalidate(UIElement.InvalidateFlags.Mesh); });
	}
	
	/// <summary>
	/// Switching type changes which source measuring and BuildMesh read; the fields of the other
	/// source are kept.
	/// </summary>
	public ImageType Type
	{
		get { return type; }
		set
		{
			// Equal values return without notifying, so repeated assignments cause no
			// invalidation; every setter in this region follows the same pattern.
			if (type != value)
			{
				type = value;
				NotifyPropertyChanged("Type");
			}
		}
	}
	
	public UIAtlas Atlas
	{
		get { return atlas; }
		set
		{
			if (atlas != value)
			{
				atlas = value;
				NotifyPropertyChanged("Atlas");
			}
		}
	}
	
	public string AtlasSprite
	{
		get { return atlasSprite; }
		set
		{
			if (atlasSprite != value)
			{
				atlasSprite = value;
				NotifyPropertyChanged("AtlasSprite");
			}
		}
	}
	
	/// <summary>
	/// Clearing the material destroys the cached copy so BuildMesh stops applying the previous
	/// tint copy.
	/// </summary>
	public Material ImageMaterial
	{
		get { return imageMaterial; }
		set
		{
			if (imageMaterial != value)
			{
				imageMaterial = value;

				// Only clearing destroys the copy; swapping to another material leaves the copy
				// for BuildMesh, which replaces it when the names differ.
				if (imageMaterial == null && material)
				{
					GameObject.Destroy(material);
					material = null;
				}

				NotifyPropertyChanged("ImageMaterial");
			}
		}
	}
	
	public UIContent.Stretch Stretch
	{
		get { return stretch; }
		set
		{
			if (stretch != value)
			{
				stretch = value;
				NotifyPropertyChanged("Stretch");
			}
		}
	}
	
	public UIContent.StretchDirection StretchDirection
	{
		get { return stretchDirection; }
		set
		{
			if (stretchDirection != value)
			{
				stretchDirection = value;
				NotifyPropertyChanged("StretchDirection");
			}
		}
	}
	
	public Color TintColour
	{
		get { return tintColour; }
		set
		{
			if (tintColour != value)
			{
				tintColour = value;
				NotifyPropertyChanged("TintColour");
			}
		}
	}
	
	public FillDirectionType FillType
	{
		get { return fillType; }
		set
		{
			if (fillType != value)
			{
				fillType = value;
				NotifyPropertyChanged("FillType");
			}
		}
	}
	
	public float FillAmount
	{
		get { return fillAmount; }
		set
		{
			// Compared exactly, so any change to the float, even one outside 0..1, triggers a mesh
			// rebuild.
			if (fillAmount != value)
			{
				fillAmount = value;
				NotifyPropertyChanged("FillAmount");
			}
		}
	}
	
	public bool CastShadows
	{
		get { return castShadows; }
		set
		{
			if (castShadows != value)
			{
				castShadows = value;
				NotifyPropertyChanged("CastShadows");
			}
		}
	}
	
	public bool ReceiveShadows
	{
		get { return receiveShadows; }
		set
		{
			if (receiveShadows != value)
			{
				receiveShadows = value;
				NotifyPropertyChanged("ReceiveShadows");
			}
		}
	}
	
	/// <summary>
	/// Selects the texture source: Atlas reads a named sprite from atlas, Material reads the main
	/// texture of imageMaterial.
	/// </summary>
	public enum ImageType
	{
		Atlas,
		Material
	}

	#endregion
	
	#region Lifecycle
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// Destroys only the objects this component created, the mesh and the material copy; the atlas
	/// material and imageMaterial are shared and left alone.
	/// </summary>
	protected override void OnDestroy()
	{
		if (mesh)
		{
			GameObject.Destroy(mesh);
		}
		
		if (material)
		{
			GameObject.Destroy(material);
		}
		
		base.OnDestroy();
	}

	#endregion

	/// <summary>
	/// Measure and arrange share one helper, so the arranged size equals what measuring the same
	/// input size reports.
	/// </summary>
	protected override Size MeasureOverride(Size constraintSize)
	{
		return MeasureArrangeHelper(constraintSize);
	}
	
	protected override Size ArrangeOverride(Size arrangeSize)
	{
		return MeasureArrangeHelper(arrangeSize);
	}
	
	/// <summary>
	/// Returns the source's natural pixel size scaled by UIContent.ComputeScaleFactor. It returns a
	/// zero Size when the chosen source is missing or has no UVs, no active material or no texture.
	/// Example: a sprite with UV width 0.25 on a 512-pixel-wide atlas texture is 128 pixels wide
	/// before scaling.
	/// </summary>
	private Size MeasureArrangeHelper(Size inputSize)
	{
		Size measuredSize = new Size();
		
		switch (type)
		{
			case ImageType.Atlas:
				
				if (atlas != null)
				{
					UIAtlas.SpriteUVs uvs = atlas.GetNamedSpriteUVs(atlasSprite);
					
					if (uvs != null)
					{
						Material mat = atlas.GetActiveMaterial(true);
						
						if (mat != null)
						{
							// The atlas path needs a Texture2D; any other texture type makes the
							// cast null and falls through to the zero size.
							Texture2D tex = mat.mainTexture as Texture2D;

							if (tex != null)
							{
								measuredSize.width = uvs.width * tex.width;
								measuredSize.height = uvs.height * tex.height;
								
								Size scaling = UIContent.ComputeScaleFactor(inputSize, measuredSize, stretch, stretchDirection);
								
								return new Size(measuredSize.width * scaling.width, measuredSize.height * scaling.height);
							}
						}
					}
				}
				
				break;
				
			case ImageType.Material:
				
				if (imageMaterial != null)
				{
					// Any Texture type works here, unlike the atlas path.
					Texture texture = imageMaterial.mainTexture;
					
					if (texture != null)
					{
						measuredSize.width = texture.width;
						measuredSize.height = texture.height;
						
						Size scaling = UIContent.ComputeScaleFactor(inputSize, measuredSize, stretch, stretchDirection);

						return new Size(measuredSize.width * scaling.width, measuredSize.height * scaling.height);
					}
				}
				
				break;
		}

		return measuredSize;
	}
	
	/// <summary>
	/// Receives the element's clip result. It creates the dynamic mesh lazily and finds or adds the
	/// MeshFilter and MeshRenderer. It then picks the material and UVs for the current type and
	/// builds a quad from _renderSize and the pivot. A Partial clip status clips the quad; any
	/// other status emits it directly, with the fill applied on both paths. Finally it refreshes
	/// the tinted material copy.
	/// </summary>
	protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
		if (mesh == null)
		{
			mesh = new Mesh();
			// Hints that the buffers change often, since the mesh is cleared and refilled on each
			// rebuild.
			mesh.MarkDynamic();
		}
		
		if (meshFilter == null)
		{
			meshFilter = gameObject.GetComponent<MeshFilter>();
			
			if (!meshFilter)
			{
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
		}
		
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.GetComponent<MeshRenderer>();
			
			if (!meshRenderer)
			{
				meshRenderer = gameObject.AddComponent<MeshRenderer>();
			}
			
			if (meshRenderer)
			{
				meshRenderer.castShadows = castShadows;
				meshRenderer.receiveShadows = receiveShadows;
			}
		}
		
		// A fully clipped or hidden image keeps its components but empties the mesh and returns
		// before the material step, so the renderer keeps the material it had.
		if (clipStatus == UIClipper.ClipStatus.Total || !GetIsVisibleInHierarchy())
		{
			mesh.Clear();			
			return;
		}
		
		Material sharedMat = null;
		// If no usable source is found below, sharedMat stays null and every UV stays at zero, yet
		// the quad is still built.
		Vector2[] uvCoordinates = new Vector2[4];
		
		switch (type)
		{
			case ImageType.Atlas:
				
				if (atlas != null)
				{
					UIAtlas.SpriteUVs uvs = atlas.GetNamedSpriteUVs(atlasSprite);
					
					if (uvs != null)
					{
						Material mat = atlas.GetActiveMaterial(true);
						
						if (mat != null)
						{
							sharedMat = mat;
							
							// UV indices follow meshVertices: 0 and 1 share one row, 2 and 3 the
							// other, left before right.
							uvCoordinates[0] = new Vector2(uvs.left, uvs.top);
							uvCoordinates[1] = new Vector2(uvs.right, uvs.top);
							uvCoordinates[2] = new Vector2(uvs.left, uvs.bottom);
							uvCoordinates[3] = new Vector2(uvs.right, uvs.bottom);
						}
					}
				}
				
				break;
				
			case ImageType.Material:
				
				if (imageMaterial != null)
				{
					sharedMat = imageMaterial;
					
					uvCoordinates[0] = new Vector2(0, 0);
					uvCoordinates[1] = new Vector2(1, 0);
					uvCoordinates[2] = new Vector2(0, 1);
					uvCoordinates[3] = new Vector2(1, 1);
				}

				break;
		}
				
		// Places the rectangle in local space around the pivot. Example: pivot (0.5, 0) and size
		// 100 by 40 give left -50, right 50, bottom 0, top 40.
		float renderTransformLeft = -renderTransform.pivot.x * _renderSize.width;
		float renderTransformBottom = -renderTransform.pivot.y * _renderSize.height;
		float renderTransformRight = renderTransformLeft + _renderSize.width;
		float renderTransformTop = renderTransformBottom + _renderSize.height;
		
		mesh.Clear();
		
		if (clipStatus == UIClipper.ClipStatus.Partial)
		{
			// Converts the top polygon of UIManager's clipping stack into this element's local
			// space; GetClipPolygon returns null when that stack is empty.
			Vector2[] clippingPoly = UIClipper.ConvertClipPolygonToClipSpace(this, MonoSingletonAuto<UIManager>.Instance.GetClipPolygon());
			
			Vector2[] imageVertsSnapshot = new Vector2[4];
			Vector2[] imageUVsSnapShot = new Vector2[4];
			Vector3[] renderedVerts = null;
			Vector2[] renderedUVs = null;
			int[] renderedTris = null;
		
			// Construct image data for a simple vert quad from our local coordinate space.
			imageVertsSnapshot[0].Set(renderTransformLeft, renderTransformBottom);
			imageVertsSnapshot[1].Set(renderTransformRight, renderTransformBottom);
			imageVertsSnapshot[2].Set(renderTransformRight, renderTransformTop);
			imageVertsSnapshot[3].Set(renderTransformLeft, renderTransformTop);
			
			// The snapshot runs around the rectangle, so index 2 takes uvCoordinates[3] and index
			// 3 takes uvCoordinates[2], pairing each UV with the same corner as its vertex.
			imageUVsSnapShot[0] = uvCoordinates[0];
			imageUVsSnapShot[1] = uvCoordinates[1];
			imageUVsSnapShot[2] = uvCoordinates[3];
			imageUVsSnapShot[3] = uvCoordinates[2];
			
			// Apply fill effects if there are any.
			if (fillType == FillDirectionType.None)
			{
				UIClipper.ClipVertices(imageVertsSnapshot, imageUVsSnapShot, clippingPoly, out renderedVerts, out renderedUVs, out renderedTris, false);
			}
			else
			{
				// Both rectangles are taken before ApplyFill rewrites the arrays, so they still
				// describe the whole unfilled image; snapshot entries 0 and 2 are opposite
				// corners.
				Rect renderRect = new Rect(renderTransformLeft, renderTransformBottom, renderTransformRight - renderTransformLeft, renderTransformTop - renderTransformBottom);
				Rect imageUVsRect = new Rect(imageUVsSnapShot[0].x, imageUVsSnapShot[0].y, imageUVsSnapShot[2].x - imageUVsSnapShot[0].x, imageUVsSnapShot[2].y - imageUVsSnapShot[0].y);
				
				ApplyFill(ref imageVertsSnapshot, ref imageUVsSnapShot);
				
				// A radial fill yields a fan polygon rather than a four-corner quad, so it goes to
				// the non-quad clipper together with the full rectangles.
				if (fillType == FillDirectionType.Radial || fillType == FillDirectionType.RadialReverse)
				{
					UIClipper.ClipVerticesNonQuad(imageVertsSnapshot, imageUVsSnapShot, renderRect, imageUVsRect, clippingPoly, out renderedVerts, out renderedUVs, out renderedTris);
				}
				else
				{
					UIClipper.ClipVertices(imageVertsSnapshot, imageUVsSnapShot, clippingPoly, out renderedVerts, out renderedUVs, out renderedTris, false);
				}
			}
			
			// When the clipper returns no vertices, the mesh stays cleared and nothing is drawn.
			if (renderedVerts != null)
			{
				mesh.vertices = renderedVerts;
				mesh.uv = renderedUVs;
				mesh.triangles = renderedTris;
			}
		}
		else
		{
			// The unclipped path mirrors the vertical axis: both y edges are negated and every UV
			// y becomes 1 - y. Example: bottom 0 and top 40 become 0 and -40, and an atlas UV top
			// of 0.75 becomes 0.25.
			renderTransformBottom = -renderTransformBottom;
			renderTransformTop = -renderTransformTop;
			
			uvCoordinates[0].y = 1.0f - uvCoordinates[0].y;
			uvCoordinates[1].y = 1.0f - uvCoordinates[1].y;
			uvCoordinates[2].y = 1.0f - uvCoordinates[2].y;
			uvCoordinates[3].y = 1.0f - uvCoordinates[3].y;
			
			meshVertices[0] = new Vector3(renderTransformLeft, renderTransformBottom, 0.0f);
			meshVertices[1] = new Vector3(renderTransformRight, renderTransformBottom, 0.0f);
			meshVertices[2] = new Vector3(renderTransformLeft, renderTransformTop, 0.0f);
			meshVertices[3] = new Vector3(renderTransformRight, renderTransformTop, 0.0f);
		
			// Apply fill effects if there are any.
			if (fillType == FillDirectionType.None)
			{
				// With no fill, the reused arrays go straight to the mesh; the fill path passes
				// them to ApplyFill, which returns fresh arrays.
				mesh.vertices = meshVertices;
				mesh.uv = uvCoordinates;
				mesh.triangles = meshTriangles;
			}
			else
			{
				Vector3[] newVertices;
				Vector2[] newUVs;
				int[] newTriangles;
				
				ApplyFill(meshVertices, uvCoordinates, meshTriangles, out newVertices, out newUVs, out newTriangles);
				
				mesh.vertices = newVertices;
				mesh.uv = newUVs;
				mesh.triangles = newTriangles;
			}
		}
		
		meshFilter.mesh = mesh;
		
		if (sharedMat)
		{
			// The copy is recreated only when the source material's name changes, and the old copy
			// is destroyed. Different materials that share a name reuse the old copy.
			if (material == null || material.name != sharedMat.name)
			{
				if (material)
				{
					GameObject.Destroy(material);
				}
				// Copying lets each image carry its own tint and keyword set without changing the
				// shared material; on the copy VERTEX_COLOUR_ON is removed and VERTEX_COLOUR_OFF
				// added.
				material = new Material(sharedMat);
				List<string> shaderKeywordList = new List<string>(material.shaderKeywords);
				shaderKeywordList.Remove("VERTEX_COLOUR_ON");
				shaderKeywordList.Add("VERTEX_COLOUR_OFF");
				
				material.shaderKeywords = shaderKeywordList.ToArray();
			}
			
			// The way the vertex colour affects the tint values is not intuitive at all for Iron Quest so we halve it to get a saner result.
			material.SetColor("_TintColor", tintColour * 0.5f);
		}
		
		// Assigned on every rebuild; when no source was found this build, it assigns the copy
		// cached from an earlier build, or null.
		meshRenderer.sharedMaterial = material;
	}
	
	/// <summary>
	/// Fill for the clipped path. Vertices and UVs arrive as a ring: 0 bottom-left, 1 bottom-right,
	/// 2 top-right, 3 top-left in local space. Linear fills move one edge in place; radial fills
	/// replace both arrays with a fan polygon, which is why the arrays are passed by ref.
	/// </summary>
	protected void ApplyFill(ref Vector2[] vertices, ref Vector2[] uvs)
	{
		// Used by the linear fills only; the radial branch reads fillAmount itself.
		float localFillAmount = Mathf.Clamp01(fillAmount); 
		
		if (fillType == FillDirectionType.LeftToRight)
		{
			// Pulls the right edge toward the left one. Example: left 0, right 100 and fill 0.3
			// move x to 30, and the UVs shrink by the same ratio, so the image is cropped rather
			// than squashed.
			vertices[1].x = Mathf.Lerp(vertices[0].x, vertices[1].x, Mathf.Clamp01(localFillAmount));
			vertices[2].x = Mathf.Lerp(vertices[3].x, vertices[2].x, Mathf.Clamp01(localFillAmount));

			uvs[1].x = Mathf.Lerp(uvs[0].x, uvs[1].x, Mathf.Clamp01(localFillAmount));
			uvs[2].x = Mathf.Lerp(uvs[3].x, uvs[2].x, Mathf.Clamp01(localFillAmount));
		}
		else if (fillType == FillDirectionType.RightToLeft)
		{
			// Moves the left edge instead, by 1 - fill: fill 0.3 on 0..100 gives 70, keeping the
			// right 30 percent.
			vertices[0].x = Mathf.Lerp(vertices[0].x, vertices[1].x, 1.0f - Mathf.Clamp01(localFillAmount));
			vertices[3].x = Mathf.Lerp(vertices[3].x, vertices[2].x, 1.0f - Mathf.Clamp01(localFillAmount));

			uvs[0].x = Mathf.Lerp(uvs[0].x, uvs[1].x, 1.0f - Mathf.Clamp01(localFillAmount));
			uvs[3].x = Mathf.Lerp(uvs[3].x, uvs[2].x, 1.0f - Mathf.Clamp01(localFillAmount));
		}
		else if (fillType == FillDirectionType.TopToBottom)
		{
			// Keeps the row of vertices 0 and 1 fixed and pulls vertices 3 and 2 toward it by the
			// fill fraction.
			vertices[3].y = Mathf.Lerp(vertices[0].y, vertices[3].y, Mathf.Clamp01(localFillAmount));
			vertices[2].y = Mathf.Lerp(vertices[1].y, vertices[2].y, Mathf.Clamp01(localFillAmount));

			uvs[3].y = Mathf.Lerp(uvs[0].y, uvs[3].y, Mathf.Clamp01(localFillAmount));
			uvs[2].y = Mathf.Lerp(uvs[1].y, uvs[2].y, Mathf.Clamp01(localFillAmount));
		}
		else if (fillType == FillDirectionType.BottomToTop)
		{
			// Keeps the row of vertices 3 and 2 fixed and moves 0 and 1 toward it by 1 - fill.
			vertices[0].y = Mathf.Lerp(vertices[0].y, vertices[3].y, 1.0f - Mathf.Clamp01(localFillAmount));
			vertices[1].y = Mathf.Lerp(vertices[1].y, vertices[2].y, 1.0f - Mathf.Clamp01(localFillAmount));

			uvs[0].y = Mathf.Lerp(uvs[0].y, uvs[3].y, 1.0f - Mathf.Clamp01(localFillAmount));
			uvs[1].y = Mathf.Lerp(uvs[1].y, uvs[2].y, 1.0f - Mathf.Clamp01(localFillAmount));
		}
		else if (fillType == FillDirectionType.Radial || fillType == FillDirectionType.RadialReverse)
		{			
			// The square is cut into eight 45-degree wedges around its centre, each running along
			// half of one edge. Example: fillAmount 0.3 gives 2.4, so three wedges, with the last
			// one 0.4 full.
			int trisRequired = Mathf.CeilToInt(fillAmount * 8.0f);
			float lastTriValue = (fillAmount * 8.0f) - (trisRequired - 1.0f);
			float fillValue = 0.0f;

			// Unit-square layout: index 0 is the centre, index 1 the midpoint of the y = 0 edge
			// where the sweep starts, and each later index the far end of one wedge.
			Vector2[] fillVerts = new Vector2[trisRequired + 2];
			
			fillVerts[0] = new Vector2(0.5f, 0.5f);
			fillVerts[1] = new Vector2(0.5f, 0.0f);
			
			for(int i = 0; i < trisRequired; ++i)
			{
				if (i == trisRequired -1)
				{
					// Even triangles represent a 45 degree slice in clockwise rotation and need to be growing along the line the next triangle would sit on as it fills.
					if ((i & 1) == 0)
					{
						// For the 0.4 case above, wedge 2 is even and tan(18 degrees) is about
						// 0.325, so its end sits at (1, 0.66) instead of the corner (1, 1).
						fillValue = Mathf.Tan(lastTriValue * 45.0f * Mathf.Deg2Rad);
					}
					// Odd triangles need to be filled to 1 and the fill area handled by pushing verts along their own line so we can get a shape with a 45 degree point on it.
					else
					{
						// Example: half an odd wedge gives 1 - tan(22.5 degrees), about 0.586, so
						// wedge 1 ends at (1, 0.29), where a ray from the centre 22.5 degrees past
						// the corner meets the edge.
						fillValue = 1.0f - Mathf.Tan((1.0f - lastTriValue) * 45.0f * Mathf.Deg2Rad);
					}
				}
				else
				{
					fillValue = 1.0f;
				}
				
				// Wedges go round the square from the start midpoint: 0 to the first corner, 1 and
				// 2 along the x = 1 edge, 3 and 4 along y = 1, 5 and 6 along x = 0, and 7 back to
				// the start, which a fill of 1 reaches exactly.
				switch(i)
				{
					case 0:
						fillVerts[i + 2] = new Vector2(0.5f + 0.5f * fillValue, 0.0f);
						break;
					case 1:
						fillVerts[i + 2] = new Vector2(1.0f, 0.5f * fillValue);
						break;
					case 2:
						fillVerts[i + 2] = new Vector2(1.0f, 0.5f + 0.5f * fillValue);
						break;
					case 3:
						fillVerts[i + 2] = new Vector2(0.5f + 0.5f * (1.0f - fillValue), 1.0f);
						break;
					case 4:
						fillVerts[i + 2] = new Vector2(0.5f  * (1.0f - fillValue), 1.0f);
						break;
					case 5:
						fillVerts[i + 2] = new Vector2(0.0f, 0.5f + 0.5f * (1.0f - fillValue));
						break;
					case 6:
						fillVerts[i + 2] = new Vector2(0.0f, 0.5f * (1.0f - fillValue));
						break;
					case 7:
						fillVerts[i + 2] = new Vector2(0.5f * fillValue, 0.0f);
						break;								
				}
			}
			
			// Mirroring x reverses the sweep direction while the start point (0.5, 0) stays where
			// it is.
			if (fillType == FillDirectionType.RadialReverse)
			{
				for (int i = 0; i < trisRequired + 2; ++i)
				{
					fillVerts[i].x = 1.0f - fillVerts[i].x;
				}
			}
			
			// Maps unit coordinates onto the rectangle from corner 0 to its opposite corner 2, and
			// the same for UVs, so the fan lines up with the image.
			Vector2 t = vertices[0];
			Vector2 d = vertices[2] - t;
			
			Vector2 tUV = uvs[0];
			Vector2 dUV = uvs[2] - tUV;
			
			int trisCount = trisRequired + 2;
			
			Vector2[] newVertices = new Vector2[trisCount];
			Vector2[] newUVs = new Vector2[trisCount];
			
			for(int i = 0; i < trisCount; ++i)
			{
				newVertices[i] = t + new Vector2(fillVerts[i].x * d.x, fillVerts[i].y * d.y);
				newUVs[i] = tUV + new Vector2(fillVerts[i].x * dUV.x, fillVerts[i].y * dUV.y);
			}
			
			// Replacing the caller's arrays hands over the fan, centre first and then the
			// perimeter in sweep order, for ClipVerticesNonQuad.
			vertices = newVertices;
			uvs = newUVs;
		}
	}
	
	/// <summary>
	/// Fill for the unclipped path. Input uses the mesh order (0 and 1 on one row, 2 and 3 on the
	/// other), and the method writes new arrays, leaving meshVertices, the UVs and the static
	/// meshTriangles as they were. Fill types not handled here give null outputs.
	/// </summary>
	protected void ApplyFill(Vector3[] vertices, Vector2[] uvs, int[] triangles, out Vector3[] newVertices, out Vector2[] newUVs, out int[] newTriangles)
	{
		float localFillAmount = Mathf.Clamp01(fillAmount); 
		
		if (fillType == FillDirectionType.LeftToRight)
		{
			// Make a copy of basic image data to modify.
			newVertices = (Vector3[])vertices.Clone();
			newUVs = (Vector2[])uvs.Clone();
			
			// Modify the fill vertices.
			newVertices[1].x = Mathf.Lerp(vertices[0].x, vertices[1].x, Mathf.Clamp01(localFillAmount));
			// In mesh order the right edge is vertices 1 and 3, unlike the ring order of the
			// clipped overload.
			newVertices[3].x = Mathf.Lerp(vertices[2].x, vertices[3].x, Mathf.Clamp01(localFillAmount));

			newUVs[1].x = Mathf.Lerp(uvs[0].x, uvs[1].x, Mathf.Clamp01(localFillAmount));
			newUVs[3].x = Mathf.Lerp(uvs[2].x, uvs[3].x, Mathf.Clamp01(localFillAmount));

			// Copy the triangles as they're just indices into our above copied verts/uvs. 
			newTriangles = (int[])triangles.Clone();
		}
		else if (fillType == FillDirectionType.RightToLeft)
		{
			newVertices = (Vector3[])vertices.Clone();
			newUVs = (Vector2[])uvs.Clone();
			
			// Moves the left edge, vertices 0 and 2, by 1 - fill.
			newVertices[0].x = Mathf.Lerp(vertices[0].x, vertices[1].x, 1.0f - Mathf.Clamp01(localFillAmount));
			newVertices[2].x = Mathf.Lerp(vertices[2].x, vertices[3].x, 1.0f - Mathf.Clamp01(localFillAmount));

			newUVs[0].x = Mathf.Lerp(uvs[0].x, uvs[1].x, 1.0f - Mathf.Clamp01(localFillAmount));
			newUVs[2].x = Mathf.Lerp(uvs[2].x, uvs[3].x, 1.0f - Mathf.Clamp01(localFillAmount));
			
			newTriangles = (int[])triangles.Clone();
		}
		else if (fillType == FillDirectionType.TopToBottom)
		{
			newVertices = (Vector3[])vertices.Clone();
			newUVs = (Vector2[])uvs.Clone();
			
			// Pulls row 2-3 toward row 0-1 by the fill fraction.
			newVertices[2].y = Mathf.Lerp(vertices[0].y, vertices[2].y, Mathf.Clamp01(localFillAmount));
			newVertices[3].y = Mathf.Lerp(vertices[1].y, vertices[3].y, Mathf.Clamp01(localFillAmount));

			newUVs[2].y = Mathf.Lerp(uvs[0].y, uvs[2].y, Mathf.Clamp01(localFillAmount));
			newUVs[3].y = Mathf.Lerp(uvs[1].y, uvs[3].y, Mathf.Clamp01(localFillAmount));
			
			newTriangles = (int[])triangles.Clone();
		}
		else if (fillType == FillDirectionType.BottomToTop)
		{
			newVertices = (Vector3[])vertices.Clone();
			newUVs = (Vector2[])uvs.Clone();
			
			// Moves row 0-1 toward row 2-3 by 1 - fill.
			newVertices[0].y = Mathf.Lerp(vertices[0].y, vertices[2].y, 1.0f - Mathf.Clamp01(localFillAmount));
			newVertices[1].y = Mathf.Lerp(vertices[1].y, vertices[3].y, 1.0f - Mathf.Clamp01(localFillAmount));

			newUVs[0].y = Mathf.Lerp(uvs[0].y, uvs[2].y, 1.0f - Mathf.Clamp01(localFillAmount));
			newUVs[1].y = Mathf.Lerp(uvs[1].y, uvs[3].y, 1.0f - Mathf.Clamp01(localFillAmount));
			
			newTriangles = (int[])triangles.Clone();
		}
		else if (fillType == FillDirectionType.Radial || fillType == FillDirectionType.RadialReverse)
		{
			// Same wedge construction as the clipped overload; only the corner used for mapping
			// and the added triangle list differ.
			int trisRequired = Mathf.CeilToInt(fillAmount * 8.0f);
			float lastTriValue = (fillAmount * 8.0f) - (trisRequired - 1.0f);
			
			float fillValue = 0.0f;
			
			Vector2[] fillVerts = new Vector2[trisRequired + 2];
			
			// Add center point and link point.
			fillVerts[0] = new Vector2(0.5f, 0.5f);
			fillVerts[1] = new Vector2(0.5f, 0.0f);
			
			for(int i = 0; i< trisRequired; ++i)
			{
				if (i == trisRequired - 1)
				{
					// Even triangles represent a 45 degree slice in clockwise rotation and need to be growing along the line the next triangle would sit on as it fills.
					if ((i & 1) == 0)
					{
						fillValue = Mathf.Tan(lastTriValue * 45.0f * Mathf.Deg2Rad);
					}
					// Odd triangles need to be filled to 1 and the fill area handled by pushing verts along their own line so we can get a shape with a 45 degree point on it.
					else
					{
						fillValue = 1.0f - Mathf.Tan((1.0f - lastTriValue) * 45.0f * Mathf.Deg2Rad);
					}
				}
				else
				{
					fillValue = 1.0f;
				}
				
				// Calc the next fill vert
				switch(i)
				{
					case 0:
						fillVerts[i + 2] = new Vector2(0.5f + 0.5f * fillValue, 0.0f);
						break;
					case 1:
						fillVerts[i + 2] = new Vector2(1.0f, 0.5f * fillValue);
						break;
					case 2:
						fillVerts[i + 2] = new Vector2(1.0f, 0.5f + 0.5f * fillValue);
						break;
					case 3:
						fillVerts[i + 2] = new Vector2(0.5f + 0.5f * (1.0f - fillValue), 1.0f);
						break;
					case 4:
						fillVerts[i + 2] = new Vector2(0.5f  * (1.0f - fillValue), 1.0f);
						break;
					case 5:
						fillVerts[i + 2] = new Vector2(0.0f, 0.5f + 0.5f * (1.0f - fillValue));
						break;
					case 6:
						fillVerts[i + 2] = new Vector2(0.0f, 0.5f * (1.0f - fillValue));
						break;
					case 7:
						fillVerts[i + 2] = new Vector2(0.5f * fillValue, 0.0f);
						break;								
				}
			}
			
			// If we're radial reverse just mirror along the X axis.
			if (fillType == FillDirectionType.RadialReverse)
			{
				for (int i = 0; i < trisRequired + 2; ++i)
				{
					fillVerts[i].x = 1.0f - fillVerts[i].x;
				}
			}
			
			// Remap the local data along a element space.
			Vector3 t = vertices[0];
			// Corner 3 is opposite corner 0 in mesh order, where the clipped overload uses 2.
			// Because BuildMesh negated y, unit y = 0 lands on the negated bottom edge.
			Vector3 d = vertices[3] - t;
			
			Vector2 tUV = uvs[0];
			Vector2 dUV = uvs[3] - tUV;
			
			int trisCount = trisRequired + 2;
			
			newVertices = new Vector3[trisCount];
			newUVs = new Vector2[trisCount];
			// One fan triangle per wedge; a fillAmount of 0 gives zero wedges and an empty list.
			newTriangles = new int[trisRequired * 3];
			
			// Map all the verts to their new place.
			for(int i = 0; i < trisCount; ++i)
			{
				newVertices[i] = t + new Vector3(fillVerts[i].x * d.x, fillVerts[i].y * d.y, 0.0f);
				newUVs[i] = tUV + new Vector2(fillVerts[i].x * dUV.x, fillVerts[i].y * dUV.y);
			}
			
			// Generate triangle assignments as we should only have new verts/uvs.
			for(int i = 0; i < trisRequired; ++i)
			{
				// Each triangle joins the centre to two neighbouring perimeter points. Example:
				// three wedges give 0,1,2 then 0,2,3 then 0,3,4.
				newTriangles[i * 3 + 0] = 0; 
				newTriangles[i * 3 + 1] = i + 1; 
				newTriangles[i * 3 + 2] = i + 2;
			}
		}
		else
		{
			newVertices = null;
			newUVs = null;
			newTriangles = null;
		}
	}
}
