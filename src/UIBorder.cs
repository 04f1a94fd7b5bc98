/*
 * Draws a border around its child as a generated mesh, using a tinted solid texture, a copy of a
 * given material, or a nine-slice atlas sprite, and lays the child out inside the border and
 * padding. Property setters raise change notifications. The static constructor routes those
 * notifications to invalidation and to material rebuilds in CreateMaterial. BuildMesh creates the
 * mesh, filter and renderer on first use, makes sure a material exists, passes the settings to
 * UIBorderDrawer and copies its output into the mesh. Material parameter calls made before a
 * material exists are queued and applied by CreateMaterial.
 */
using System;
using System.Collections.Generic;

using ZALVATIA;
using UnityEngine;

public sealed class UIBorder : UIDecorator
{
	/// <summary>
	/// In BuildMesh, None removes the mesh components; Solid tints a generated white texture;
	/// Material copies imageMaterial; NineSlice uses the atlas material and can take its border
	/// sizes from the sprite.
	/// </summary>
	public enum BorderType
	{
		None,
		Solid,
		Material,
		NineSlice
	}

	[SerializeField]
	protected BorderType type = BorderType.Solid;

	[SerializeField]
	protected bool fill;

	[SerializeField]
	protected Color colour = Color.white;

	[SerializeField]
	protected UIAtlas atlas;

	[SerializeField]
	protected string atlasSprite = string.Empty;

	[SerializeField]
	protected Material atlasOverrideMaterial;

	[SerializeField]
	protected Material atlasOverrideMaterialHD;

	[SerializeField]
	protected Material imageMaterial;

	[SerializeField]
	protected bool setBorderFromSprite;

	[SerializeField]
	protected bool generateUV2;

	[SerializeField]
	protected bool castShadows;

	[SerializeField]
	protected bool receiveShadows;

	/// <summary>
	/// Created on the first BuildMesh call and told about OnDestroy.
	/// </summary>
	private UIBorderDrawer borderDrawer;

	/// <summary>
	/// Created together with the filter and renderer lookup, so a null mesh tells BuildMesh to set
	/// all three up again.
	/// </summary>
	private Mesh mesh;

	/// <summary>
	/// A copy owned by this element, destroyed on rebuild and in OnDestroy; CreateMaterial compares
	/// its name and shader to decide whether to keep it.
	/// </summary>
	private Material material;

	/// <summary>
	/// Float parameters set while no material exists; SetMaterialValues applies them and then
	/// empties the dictionary.
	/// </summary>
	private Dictionary<string, float> materialFloatValues = new Dictionary<string, float>();

	/// <summary>
	/// Built once by SetupSolidTexture and reused for every Solid material.
	/// </summary>
	private Texture2D solidTexture;

	private MeshFilter meshFilter;

	private MeshRenderer meshRenderer;

	public BorderType Type
	{
		get
		{
			return this.type;
		}
		set
		{
			// Returning on an unchanged value sends no notification, so no invalidation or
			// material rebuild happens; the other setters follow the same pattern.
			if (this.type == value)
			{
				return;
			}
			this.type = value;
			base.NotifyPropertyChanged("Type");
		}
	}

	public bool Fill
	{
		get
		{
			return this.fill;
		}
		set
		{
			if (this.fill == value)
			{
				return;
			}
			this.fill = value;
			base.NotifyPropertyChanged("Fill");
		}
	}

	public Color Colour
	{
		get
		{
			return this.colour;
		}
		set
		{
			if (this.colour == value)
			{
				return;
			}
			this.colour = value;
			base.NotifyPropertyChanged("Colour");
		}
	}

	public UIAtlas Atlas
	{
		get
		{
			return this.atlas;
		}
		set
		{
			if (this.atlas == value)
			{
				return;
			}
			this.atlas = value;
			base.NotifyPropertyChanged("Atlas");
		}
	}

	public string AtlasSprite
	{
		get
		{
			return this.atlasSprite;
		}
		set
		{
			if (this.atlasSprite == value)
			{
				return;
			}
			this.atlasSprite = value;
			base.NotifyPropertyChanged("AtlasSprite");
		}
	}

	public Material AtlasOverrideMaterial
	{
		get
		{
			return this.atlasOverrideMaterial;
		}
		set
		{
			if (this.atlasOverrideMaterial == value)
			{
				return;
			}
			this.atlasOverrideMaterial = value;
			base.NotifyPropertyChanged("AtlasOverrideMaterial");
		}
	}

	public Material AtlasOverrideMaterialHD
	{
		get
		{
			return this.atlasOverrideMaterialHD;
		}
		set
		{
			if (this.atlasOverrideMaterialHD == value)
			{
				return;
			}
			this.atlasOverrideMaterialHD = value;
			base.NotifyPropertyChanged("AtlasOverrideMaterialHD");
		}
	}

	public Material ImageMaterial
	{
		get
		{
			return this.imageMaterial;
		}
		set
		{
			if (this.imageMaterial == value)
			{
				return;
			}
			this.imageMaterial = value;
			base.NotifyPropertyChanged("ImageMaterial");
		}
	}

	public bool SetBorderFromSprite
	{
		get
		{
			return this.setBorderFromSprite;
		}
		set
		{
			if (this.setBorderFromSprite == value)
			{
				return;
			}
			this.setBorderFromSprite = value;
			// The border is re-read whichever way the flag changes, so turning it off keeps the
			// last sizes copied from the sprite.
			this.SetBorderFromAtlasSprite();
			base.NotifyPropertyChanged("SetBorderFromSprite");
		}
	}

	public bool GenerateUV2
	{
		get
		{
			return this.generateUV2;
		}
		set
		{
			if (this.generateUV2 == value)
			{
				return;
			}
			this.generateUV2 = value;
			base.NotifyPropertyChanged("GenerateUV2");
		}
	}

	public bool CastShadows
	{
		get
		{
			return this.castShadows;
		}
		set
		{
			if (this.castShadows == value)
			{
				return;
			}
			this.castShadows = value;
			base.NotifyPropertyChanged("CastShadows");
		}
	}

	public bool ReceiveShadows
	{
		get
		{
			return this.receiveShadows;
		}
		set
		{
			if (this.receiveShadows == value)
			{
				return;
			}
			this.receiveShadows = value;
			base.NotifyPropertyChanged("ReceiveShadows");
		}
	}

	/// <summary>
	/// Some names get two subscribers, one to invalidate and one to rebuild the material. Atlas and
	/// material changes also invalidate Samples. The shadow flags only forward the new value.
	/// </summary>
	static UIBorder()
	{
		new PropertyChangedSubscriber<UIBorder>("Type").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw);
		});
		new PropertyChangedSubscriber<UIBorder>("Fill").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw);
		});
		new PropertyChangedSubscriber<UIBorder>("Colour").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw);
		});
		new PropertyChangedSubscriber<UIBorder>("GenerateUV2").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw);
		});
		new PropertyChangedSubscriber<UIBorder>("Atlas").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw | InvalidateFlags.Samples);
		});
		new PropertyChangedSubscriber<UIBorder>("AtlasSprite").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw | InvalidateFlags.Samples);
		});
		new PropertyChangedSubscriber<UIBorder>("AtlasOverrideMaterial").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw | InvalidateFlags.Samples);
		});
		new PropertyChangedSubscriber<UIBorder>("AtlasOverrideMaterialHD").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw | InvalidateFlags.Samples);
		});
		new PropertyChangedSubscriber<UIBorder>("ImageMaterial").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw | InvalidateFlags.Samples);
		});
		new PropertyChangedSubscriber<UIBorder>("SetBorderFromSprite").Do(delegate(UIBorder x)
		{
			x.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Draw | InvalidateFlags.Samples);
		});
		// Fill, GenerateUV2 and SetBorderFromSprite do not rebuild the material here.
		new PropertyChangedSubscriber<UIBorder>("Type").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("Colour").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("Atlas").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("AtlasSprite").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("AtlasOverrideMaterial").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("AtlasOverrideMaterialHD").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("ImageMaterial").Do(delegate(UIBorder x)
		{
			x.CreateMaterial();
		});
		new PropertyChangedSubscriber<UIBorder>("CastShadows").Do(delegate(UIBorder x)
		{
			x.OnCastShadowsChanged(x.CastShadows);
		});
		new PropertyChangedSubscriber<UIBorder>("ReceiveShadows").Do(delegate(UIBorder x)
		{
			x.OnReceiveShadowsChanged(x.ReceiveShadows);
		});
	}

	/// <summary>
	/// The setter path runs only on a change, so a flag saved as true is applied here once at
	/// startup.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (this.setBorderFromSprite)
		{
			this.SetBorderFromAtlasSprite();
		}
	}

	/// <summary>
	/// Releases the objects this element created; the MeshFilter and MeshRenderer components are
	/// left on the game object.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.mesh)
		{
			UnityEngine.Object.Destroy(this.mesh);
		}
		if (this.material)
		{
			UnityEngine.Object.Destroy(this.material);
		}
		if (this.solidTexture)
		{
			UnityEngine.Object.Destroy(this.solidTexture);
		}
		if (this.borderDrawer != null)
		{
			this.borderDrawer.OnDestroy();
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Halves every channel, alpha included; white becomes (0.5, 0.5, 0.5, 0.5).
	/// </summary>
	protected void SetMaterialColour()
	{
		if (this.material)
		{
			this.material.SetColor("_TintColor", this.colour * 0.5f);
		}
	}

	/// <summary>
	/// Does nothing while the material is null, so the queued values wait for CreateMaterial.
	/// </summary>
	protected void SetMaterialValues()
	{
		if (this.material)
		{
			foreach (KeyValuePair<string, float> pair in this.materialFloatValues)
			{
				this.material.SetFloat(pair.Key, pair.Value);
			}
			this.materialFloatValues.Clear();
		}
	}

	/// <summary>
	/// Returns true when applied now; false means the value was queued and will be applied on the
	/// next CreateMaterial.
	/// </summary>
	public bool SetMaterialPressed(bool pressed)
	{
		if (this.material)
		{
			this.material.SetFloat("_Pressed", pressed ? 1f : 0f);
			return true;
		}
		this.materialFloatValues["_Pressed"] = pressed ? 1f : 0f;
		return false;
	}

	/// <summary>
	/// Nothing is queued here, so a scale set before the material exists is dropped and false is
	/// returned.
	/// </summary>
	public bool SetMaterialScale(Vector2 scale)
	{
		if (this.material)
		{
			this.material.mainTextureScale = scale;
			return true;
		}
		return false;
	}

	/// <summary>
	/// When queued, a later value for the same name replaces the earlier one.
	/// </summary>
	public bool SetMaterialValue(string name, float value)
	{
		if (this.material)
		{
			this.material.SetFloat(name, value);
			return true;
		}
		this.materialFloatValues[name] = value;
		return false;
	}

	/// <summary>
	/// Like SetMaterialScale, a colour set with no material is not kept.
	/// </summary>
	public bool SetMaterialColour(string name, Color colour)
	{
		if (this.material)
		{
			this.material.SetColor(name, colour);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only NineSlice reads sizes; for other types the method returns before invalidating Measure.
	/// </summary>
	public void SetBorderFromAtlasSprite()
	{
		if (this.type != BorderType.NineSlice)
		{
			return;
		}
		if (this.atlas != null)
		{
			UIAtlas.SpriteInfo namedSpriteInfo = this.atlas.GetNamedSpriteInfo(this.atlasSprite);
			UIAtlas.SpriteUVs namedSpriteUVs = this.atlas.GetNamedSpriteUVs(this.atlasSprite);
			if (namedSpriteUVs != null)
			{
				RectOffset borderSizeInPixels = this.atlas.GetBorderSizeInPixels(namedSpriteInfo, namedSpriteUVs);
				// Atlas pixels are divided by the definition scalar and truncated. With a scalar
				// of 2, a 30 px edge gives 15 and a 5 px edge gives 2.
				borderSizeInPixels.left = (int)((float)borderSizeInPixels.left / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar);
				borderSizeInPixels.right = (int)((float)borderSizeInPixels.right / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar);
				borderSizeInPixels.top = (int)((float)borderSizeInPixels.top / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar);
				borderSizeInPixels.bottom = (int)((float)borderSizeInPixels.bottom / MonoSingletonAuto<UIManager>.Instance.DefinitionScalar);
				this.border.left = borderSizeInPixels.left;
				this.border.right = borderSizeInPixels.right;
				this.border.top = borderSizeInPixels.top;
				this.border.bottom = borderSizeInPixels.bottom;
			}
		}
		// Reached even when the atlas is null or the sprite has no UVs, in which case the border
		// stays unchanged.
		this.Invalidate(UIElement.InvalidateFlags.Measure);
	}

	protected override UIElement.Size MeasureOverride(UIElement.Size constraintSize)
	{
		// Border and padding are adjusted for definition and summed into one inset. Example: with
		// an inset of 12x12 and a constraint of 100x50, the child is measured in 88x38. If it
		// wants 40x20, the result is 52x32.
		UIElement.Size borderSize = UIUtility.AdjustForDefinition(base.RectOffsetToSize(this.border));
		UIElement.Size paddingSize = UIUtility.AdjustForDefinition(base.RectOffsetToSize(this.padding));
		UIElement.Size size = default(UIElement.Size);
		UIElement.Size insetSize = new UIElement.Size(borderSize.width + paddingSize.width, borderSize.height + paddingSize.height);
		if (this.child)
		{
			// Clamped at zero, so a constraint smaller than the inset still gives the child a
			// valid size.
			UIElement.Size availableSize = new UIElement.Size(Mathf.Max(0f, constraintSize.width - insetSize.width), Mathf.Max(0f, constraintSize.height - insetSize.height));
			this.child.Measure(availableSize);
			size.width = this.child.DesiredSize.width + insetSize.width;
			size.height = this.child.DesiredSize.height + insetSize.height;
		}
		else
		{
			// With no child, the desired size is just the border plus padding.
			size = insetSize;
		}
		return size;
	}

	protected override UIElement.Size ArrangeOverride(UIElement.Size finalSize)
	{
		// The child gets the final rect shrunk first by the border and then by the padding; the
		// element itself keeps the full final size.
		Rect outerRect = new Rect(0f, 0f, finalSize.width, finalSize.height);
		Rect innerRect = UIBorder.DeflateRect(outerRect, UIUtility.AdjustForDefinition(this.border));
		if (this.child)
		{
			Rect finalRect = UIBorder.DeflateRect(innerRect, UIUtility.AdjustForDefinition(this.padding));
			this.child.Arrange(finalRect);
		}
		return finalSize;
	}

	/// <summary>
	/// Only width and height are clamped. Shrinking a 10x10 rect by 6 on each side gives position
	/// (6, 6) with size 0x0.
	/// </summary>
	private static Rect DeflateRect(Rect rt, RectOffset thick)
	{
		return new Rect(rt.xMin + (float)thick.left, rt.yMin + (float)thick.top, Mathf.Max(0f, rt.width - (float)thick.left - (float)thick.right), Mathf.Max(0f, rt.height - (float)thick.top - (float)thick.bottom));
	}

	/// <summary>
	/// First decides whether the current material still suits the type. If it does not, the
	/// material is destroyed and a new copy is made. In both cases the colour and queued values are
	/// then applied.
	/// </summary>
	private void CreateMaterial()
	{
		// Starts true so that a missing material is always created.
		bool rebuild = true;
		if (this.material)
		{
			BorderType borderType = this.type;
			if (borderType != BorderType.Solid)
			{
				if (borderType != BorderType.NineSlice)
				{
					if (borderType == BorderType.Material)
					{
						// Material and NineSlice keep the current copy when its name matches the
						// source; for NineSlice the comparison is against the atlas's active
						// material.
						if (this.imageMaterial && this.material.name == this.imageMaterial.name)
						{
							rebuild = false;
						}
					}
				}
				else if (this.atlas && this.material.name == this.atlas.GetActiveMaterial(true).name)
				{
					rebuild = false;
				}
			}
			else if (this.material.mainTexture == this.solidTexture)
			{
				if (this.colour.a == 1f)
				{
					if (this.material.shader.name == "ZALVATIA/GUI/Diffuse")
					{
						rebuild = false;
					}
				}
				else if (this.material.shader.name == "ZALVATIA/GUI/Transparent")
				{
					rebuild = false;
				}
			}
			if (rebuild)
			{
				// Destroy is deferred in play mode, and DestroyImmediate is used in the editor,
				// where Destroy is not allowed.
				if (Application.isPlaying)
				{
					UnityEngine.Object.Destroy(this.material);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(this.material);
				}
				this.material = null;
			}
		}
		// None, Material without imageMaterial, and NineSlice without an atlas all leave the
		// material null.
		if (rebuild)
		{
			BorderType borderType = this.type;
			if (borderType != BorderType.Solid)
			{
				if (borderType != BorderType.NineSlice)
				{
					if (borderType == BorderType.Material)
					{
						if (this.imageMaterial)
						{
							this.material = new Material(this.imageMaterial);
						}
					}
				}
				else if (this.atlas)
				{
					// The override pair is used only when both are set; the SD definition picks
					// the first, and any other definition picks the HD one.
					if (this.atlasOverrideMaterial != null && this.atlasOverrideMaterialHD != null)
					{
						if (MonoSingletonAuto<UIManager>.Instance.Definition == UIDefinition.SD)
						{
							this.material = new Material(this.atlasOverrideMaterial);
						}
						else
						{
							this.material = new Material(this.atlasOverrideMaterialHD);
						}
					}
					else
					{
						this.material = new Material(this.atlas.GetActiveMaterial(true));
					}
				}
			}
			else
			{
				Shader shader;
				// Only alpha exactly 1 picks the Diffuse shader; 0.99 picks Transparent. Colour
				// changes run CreateMaterial, so crossing that value swaps the shader.
				if (this.colour.a != 1f)
				{
					shader = Shader.Find("ZALVATIA/GUI/Transparent");
				}
				else
				{
					shader = Shader.Find("ZALVATIA/GUI/Diffuse");
				}
				this.SetupSolidTexture();
				this.material = new Material(shader);
				this.material.mainTexture = this.solidTexture;
			}
			// The renderer may not exist before the first BuildMesh, which assigns the material
			// itself.
			if (this.meshRenderer)
			{
				this.meshRenderer.sharedMaterial = this.material;
			}
		}
		// Runs even without a rebuild, so Colour changes and queued values reach the existing
		// material.
		this.SetMaterialColour();
		this.SetMaterialValues();
	}

	/// <summary>
	/// Every pixel is white, so the material tint alone sets the border's colour.
	/// </summary>
	protected void SetupSolidTexture()
	{
		if (this.solidTexture == null)
		{
			this.solidTexture = new Texture2D(8, 8);
			for (int i = 0; i < 8; i++)
			{
				for (int j = 0; j < 8; j++)
				{
					this.solidTexture.SetPixel(j, i, Color.white);
				}
			}
			this.solidTexture.Apply();
		}
	}

	/// <summary>
	/// None tears down the mesh and its components. Any other type builds a mesh in the element's
	/// render rect through UIBorderDrawer.
	/// </summary>
	protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
		if (this.borderDrawer == null)
		{
			this.borderDrawer = new UIBorderDrawer();
		}
		// GetComponent may have picked up components already on the object, so those are removed
		// too.
		if (this.type == BorderType.None)
		{
			if (this.meshFilter)
			{
				if (Application.isPlaying)
				{
					UnityEngine.Object.Destroy(this.meshFilter);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(this.meshFilter);
				}
				this.meshFilter = null;
			}
			if (this.meshRenderer)
			{
				if (Application.isPlaying)
				{
					UnityEngine.Object.Destroy(this.meshRenderer);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(this.meshRenderer);
				}
				this.meshRenderer = null;
			}
			if (this.mesh)
			{
				if (Application.isPlaying)
				{
					UnityEngine.Object.Destroy(this.mesh);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(this.mesh);
				}
				this.mesh = null;
			}
		}
		else
		{
			// The shadow flags are copied only when the renderer is first set up; later changes
			// arrive through the ShadowsChanged handlers.
			if (this.mesh == null)
			{
				this.mesh = new Mesh();
				this.mesh.MarkDynamic();
				this.meshFilter = base.gameObject.GetComponent<MeshFilter>();
				if (!this.meshFilter)
				{
					this.meshFilter = base.gameObject.AddComponent<MeshFilter>();
				}
				this.meshRenderer = base.gameObject.GetComponent<MeshRenderer>();
				if (!this.meshRenderer)
				{
					this.meshRenderer = base.gameObject.AddComponent<MeshRenderer>();
				}
				if (this.meshRenderer)
				{
					this.meshRenderer.castShadows = this.castShadows;
					this.meshRenderer.receiveShadows = this.receiveShadows;
				}
			}
			float width = this.RenderSize.width;
			float height = this.RenderSize.height;
			// The origin is shifted by the pivot, so with a width of 200 and a pivot x of 0.5 the
			// outer rect spans -100 to 100.
			float x = -this.RenderTransform.pivot.x * width;
			float y = -this.RenderTransform.pivot.y * height;
			UIBorderDrawer.DataIN dataIN = default(UIBorderDrawer.DataIN);
			UIBorderDrawer.DataOUT dataOUT = default(UIBorderDrawer.DataOUT);
			dataIN.atlas = this.atlas;
			dataIN.atlasSprite = this.atlasSprite;
			// The border uses the same definition adjustment as layout, so the drawn edge matches
			// the space reserved for it.
			dataIN.border = UIUtility.AdjustForDefinition(this.border);
			dataIN.colour = this.colour;
			dataIN.fill = this.fill;
			dataIN.generateUV2 = this.generateUV2;
			// Makes sure a material exists, for example when BuildMesh runs before any property
			// change.
			if (this.material == null)
			{
				this.CreateMaterial();
			}
			dataIN.material = this.material;
			dataIN.outer = new Rect(x, y, width, height);
			dataIN.type = this.type;
			this.borderDrawer.BuildMesh(this, clipStatus, dataIN, ref dataOUT);
			// The mesh is cleared every time, so empty drawer output leaves an empty mesh, which
			// is still assigned to the filter.
			this.mesh.Clear();
			if (dataOUT.meshVertices.Count > 0)
			{
				this.mesh.vertices = dataOUT.meshVertices.ToArray();
				this.mesh.colors = dataOUT.meshColours.ToArray();
				this.mesh.uv = dataOUT.meshUVs.ToArray();
				this.mesh.triangles = dataOUT.meshTriangles.ToArray();
				// UV2 is copied only when requested, matching the generateUV2 flag given to the
				// drawer.
				if (dataIN.generateUV2)
				{
					this.mesh.uv2 = dataOUT.meshUV2s.ToArray();
				}
				this.meshRenderer.sharedMaterial = this.material;
			}
			this.meshFilter.mesh = this.mesh;
		}
	}
}
