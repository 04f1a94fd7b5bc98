/*
 * Lays out a string and draws it as a Unity mesh built from bitmap-font glyph quads, acting as an
 * element in a measure, arrange and render UI system. Property setters raise change notifications,
 * and the static constructor maps each one to an invalidation, an array reallocation, a
 * relocalization or a full re-initialisation. Measuring and arranging run UpdateLineInfo, which
 * word-wraps the text into TextLineInfo records. BuildMesh later turns those records into
 * per-glyph positions, atlas UVs and tag colours, then writes a clipped or unclipped mesh. Inline
 * <#hex> and </...> tags are skipped during layout and change glyph colours during mesh building.
 * Initialise must have run, from Awake or lazily, before a mesh is built; with Decompose on in
 * play mode, each line is handed to a child text block in a stack panel instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZALVATIA;
using UnityEngine;

public class UITextBlock : UIElement
{
	/// <summary>
	/// Setting Text first passes the value through UIFont.ValidateString, which may rewrite it, so
	/// the change test compares the validated string. An equal value raises no notification and so
	/// causes no relayout or reallocation.
	/// </summary>
	public string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			UIFont.ValidateString(ref value);
			if (this.text != value)
			{
				this.text = value;
				base.NotifyPropertyChanged("Text");
			}
		}
	}

	/// <summary>
	/// Key looked up in TextManager. A change re-fetches the localized string, which then replaces
	/// Text. An empty key leaves Text as it is.
	/// </summary>
	public string TextManagerMessage
	{
		get
		{
			return this.textManagerMessage;
		}
		set
		{
			if (this.textManagerMessage != value)
			{
				this.textManagerMessage = value;
				base.NotifyPropertyChanged("TextManagerMessage");
			}
		}
	}

	/// <summary>
	/// When true, UpdateLineInfo never wraps on width, so only '\n' starts a new line, and
	/// ScaleToFit is allowed to resize the font.
	/// </summary>
	public bool SingleLine
	{
		get
		{
			return this.singleLine;
		}
		set
		{
			if (this.singleLine != value)
			{
				this.singleLine = value;
				base.NotifyPropertyChanged("SingleLine");
			}
		}
	}

	/// <summary>
	/// Only takes effect when SingleLine is true; UpdateLineInfo chooses the scale.
	/// </summary>
	public UITextBlock.ScaleToFitType ScaleToFit
	{
		get
		{
			return this.scaleToFit;
		}
		set
		{
			if (this.scaleToFit != value)
			{
				this.scaleToFit = value;
				base.NotifyPropertyChanged("ScaleToFit");
			}
		}
	}

	/// <summary>
	/// When true, each line's height shrinks to the vertical extent of its own glyphs plus
	/// VerticalPackSpacing, instead of using the font's line height.
	/// </summary>
	public bool VerticalPack
	{
		get
		{
			return this.verticalPack;
		}
		set
		{
			if (this.verticalPack != value)
			{
				this.verticalPack = value;
				base.NotifyPropertyChanged("VerticalPack");
			}
		}
	}

	public float VerticalPackSpacing
	{
		get
		{
			return this.verticalPackSpacing;
		}
		set
		{
			if (this.verticalPackSpacing != value)
			{
				this.verticalPackSpacing = value;
				base.NotifyPropertyChanged("VerticalPackSpacing");
			}
		}
	}

	public UITextBlock.TextHorizontalAlignmentType TextHorizontalAlignment
	{
		get
		{
			return this.textHorizontalAlignment;
		}
		set
		{
			if (this.textHorizontalAlignment != value)
			{
				this.textHorizontalAlignment = value;
				base.NotifyPropertyChanged("TextHorizontalAlignment");
			}
		}
	}

	public UITextBlock.TextVerticalAlignmentType TextVerticalAlignment
	{
		get
		{
			return this.textVerticalAlignment;
		}
		set
		{
			if (this.textVerticalAlignment != value)
			{
				this.textVerticalAlignment = value;
				base.NotifyPropertyChanged("TextVerticalAlignment");
			}
		}
	}

	public UITextBlock.TextOrientationType TextOrientation
	{
		get
		{
			return this.textOrientation;
		}
		set
		{
			if (this.textOrientation != value)
			{
				this.textOrientation = value;
				base.NotifyPropertyChanged("TextOrientation");
			}
		}
	}

	/// <summary>
	/// Besides the render invalidation, the setter writes the colour straight into the renderer's
	/// material, so the colour shows before BuildMesh sets _TintColor again.
	/// </summary>
	public Color FontColour
	{
		get
		{
			return this.fontColour;
		}
		set
		{
			if (this.fontColour != value)
			{
				this.fontColour = value;
				MeshRenderer component = base.GetComponent<MeshRenderer>();
				if (component && component.sharedMaterial)
				{
					component.sharedMaterial.color = this.fontColour;
				}
				base.NotifyPropertyChanged("FontColour");
			}
		}
	}

	/// <summary>
	/// Drives _OutlineColor when the material has that property. When the material has a shadow
	/// property but no outline property, BuildMesh uses this colour for the shadow instead.
	/// </summary>
	public Color FontSecondaryColour
	{
		get
		{
			return this.fontSecondaryColour;
		}
		set
		{
			if (this.fontSecondaryColour != value)
			{
				this.fontSecondaryColour = value;
				MeshRenderer component = base.GetComponent<MeshRenderer>();
				if (component && component.sharedMaterial && component.sharedMaterial.HasProperty("_OutlineColor"))
				{
					component.sharedMaterial.SetColor("_OutlineColor", this.fontSecondaryColour);
				}
				base.NotifyPropertyChanged("FontSecondaryColour");
			}
		}
	}

	public Color FontTertiaryColour
	{
		get
		{
			return this.fontTertiaryColour;
		}
		set
		{
			if (this.fontTertiaryColour != value)
			{
				this.fontTertiaryColour = value;
				MeshRenderer component = base.GetComponent<MeshRenderer>();
				if (component && component.sharedMaterial && component.sharedMaterial.HasProperty("_OutlineColor"))
				{
					component.sharedMaterial.SetColor("_ShadowColor", this.fontTertiaryColour);
				}
				base.NotifyPropertyChanged("FontTertiaryColour");
			}
		}
	}

	/// <summary>
	/// Changing the style also re-runs Initialise, which replaces the material copy with one made
	/// from the new font's material.
	/// </summary>
	public UIFontStyle FontStyle
	{
		get
		{
			return this.fontStyle;
		}
		set
		{
			if (this.fontStyle != value)
			{
				this.fontStyle = value;
				base.NotifyPropertyChanged("FontStyle");
			}
		}
	}

	/// <summary>
	/// Multiplies every glyph width, advance, offset and the line height. In single-line
	/// scale-to-fit mode UpdateLineInfo writes the field directly, without a change notification.
	/// </summary>
	public float FontScale
	{
		get
		{
			return this.fontScale;
		}
		set
		{
			if (this.fontScale != value)
			{
				this.fontScale = value;
				base.NotifyPropertyChanged("FontScale");
			}
		}
	}

	public UIFont.FontSpacing FontSpacing
	{
		get
		{
			return this.fontSpacing;
		}
		set
		{
			if (this.fontSpacing != value)
			{
				this.fontSpacing = value;
				base.NotifyPropertyChanged("FontSpacing");
			}
		}
	}

	/// <summary>
	/// In play mode, arranging builds one child text block per wrapped line inside a stack panel,
	/// and this block's own mesh is left empty.
	/// </summary>
	public bool Decompose
	{
		get
		{
			return this.decompose;
		}
		set
		{
			if (this.decompose != value)
			{
				this.decompose = value;
				base.NotifyPropertyChanged("Decompose");
			}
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
			if (this.castShadows != value)
			{
				this.castShadows = value;
				base.NotifyPropertyChanged("CastShadows");
			}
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
			if (this.receiveShadows != value)
			{
				this.receiveShadows = value;
				base.NotifyPropertyChanged("ReceiveShadows");
			}
		}
	}

	/// <summary>
	/// Wires each property name to its reaction once for the type. Layout-affecting properties
	/// invalidate Measure, Render and Children. The three colours invalidate only Render and
	/// Children because they do not change the size. Text also reallocates the per-character arrays
	/// to the new length, and FontStyle also re-initialises the mesh and material.
	/// </summary>
	static UITextBlock()
	{
		new PropertyChangedSubscriber<UITextBlock>("Text").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("Text").Do(delegate(UITextBlock x)
		{
			x.AllocateTextArrays();
		});
		new PropertyChangedSubscriber<UITextBlock>("TextManagerMessage").Do(delegate(UITextBlock x)
		{
			x.UpdateTextFromManager();
		});
		new PropertyChangedSubscriber<UITextBlock>("SingleLine").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("ScaleToFit").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("VerticalPack").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("VerticalPackSpacing").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("TextHorizontalAlignment").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("TextVerticalAlignment").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("TextOrientation").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("FontStyle").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("FontStyle").Do(delegate(UITextBlock x)
		{
			x.Initialise();
		});
		new PropertyChangedSubscriber<UITextBlock>("FontColour").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("FontSecondaryColour").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("FontTertiaryColour").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("FontScale").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("FontSpacing").Do(delegate(UITextBlock x)
		{
			x.Invalidate(UIElement.InvalidateFlags.Measure | UIElement.InvalidateFlags.Render | UIElement.InvalidateFlags.Children);
		});
		new PropertyChangedSubscriber<UITextBlock>("CastShadows").Do(delegate(UITextBlock x)
		{
			x.OnCastShadowsChanged(x.CastShadows);
		});
		new PropertyChangedSubscriber<UITextBlock>("ReceiveShadows").Do(delegate(UITextBlock x)
		{
			x.OnReceiveShadowsChanged(x.ReceiveShadows);
		});
	}

	/// <summary>
	/// Receives the message key and its validated localized string; the returned string becomes
	/// Text. With no handler attached, the localized string is used directly.
	/// </summary>
	public event Func<string, string, string> onFormatTextEvent;

	/// <summary>
	/// Initialise here gives the block its mesh, material and text arrays before the first layout
	/// pass.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		this.Initialise();
	}

	/// <summary>
	/// The mesh and the material copy are created by this block, so it destroys them here. The
	/// MeshFilter and MeshRenderer components stay on the GameObject.
	/// </summary>
	protected override void OnDestroy()
	{
		if (this.sharedMesh)
		{
			UnityEngine.Object.Destroy(this.sharedMesh);
		}
		if (this.sharedMaterial)
		{
			UnityEngine.Object.Destroy(this.sharedMaterial);
		}
		base.OnDestroy();
	}

	/// <summary>
	/// Creates the mesh, filter, renderer and a per-instance copy of the font material, then pulls
	/// localized text. Without a font only the text steps run. Safe to call repeatedly: components
	/// are reused, and a new material replaces the old one each time.
	/// </summary>
	public void Initialise()
	{
		UIFont uifont = (this.fontStyle != null) ? this.fontStyle.font : null;
		if (uifont != null)
		{
			// The mesh is created once and marked dynamic because BuildMesh rewrites its arrays on
			// every build.
			if (this.sharedMesh == null)
			{
				this.sharedMesh = new Mesh();
				this.sharedMesh.MarkDynamic();
			}
			// Components already on the GameObject are reused before new ones are added.
			if (this.meshFilter == null)
			{
				this.meshFilter = base.gameObject.GetComponent<MeshFilter>();
				if (this.meshFilter == null)
				{
					this.meshFilter = base.gameObject.AddComponent<MeshFilter>();
				}
			}
			if (this.meshRenderer == null)
			{
				this.meshRenderer = base.gameObject.GetComponent<MeshRenderer>();
				if (this.meshRenderer == null)
				{
					this.meshRenderer = base.gameObject.AddComponent<MeshRenderer>();
				}
				if (this.meshRenderer)
				{
					// Shadow flags are copied only when the renderer is first obtained. Later
					// changes arrive through the CastShadows and ReceiveShadows notifications.
					this.meshRenderer.castShadows = this.castShadows;
					this.meshRenderer.receiveShadows = this.receiveShadows;
				}
			}
			if (this.meshRenderer)
			{
				// Makes the next RenderOverride sync the renderer's enabled state with hierarchy
				// visibility.
				this.updateRendererEnabled = true;
				// The font is loaded on demand with the UI manager's definition when its material
				// or glyph data is missing.
				if (uifont.FontMaterial == null || uifont.FontInfo == null)
				{
					uifont.Init(MonoSingletonAuto<UIManager>.Instance.Definition);
				}
				// A copy is used so colour changes on this block do not affect other blocks
				// sharing the font; the copy made by an earlier call is destroyed.
				if (this.sharedMaterial)
				{
					UnityEngine.Object.Destroy(this.sharedMaterial);
				}
				this.sharedMaterial = new Material(uifont.FontMaterial);
				this.meshRenderer.sharedMaterial = this.sharedMaterial;
				this.meshRenderer.sharedMaterial.shaderKeywords = uifont.FontMaterial.shaderKeywords;
				this.meshRenderer.sharedMaterial.color = this.fontColour;
			}
			if (this.meshFilter)
			{
				this.meshFilter.sharedMesh = this.sharedMesh;
			}
		}
		// Text is refreshed from the localization key before the arrays are sized, so the arrays
		// match the localized length. The explicit allocation also covers the case where Text did
		// not change and no notification reallocated them.
		this.UpdateTextFromManager();
		this.AllocateTextArrays();
	}

	/// <summary>
	/// Gives one slot per raw character of text; empty text gives zero-length arrays. Tags consume
	/// characters without producing glyphs, so the arrays can hold more slots than BuildMesh writes
	/// glyphs.
	/// </summary>
	private void AllocateTextArrays()
	{
		this.vertices = new Vector4[this.text.Length];
		this.uvs = new Vector4[this.text.Length];
		this.colours = new Color[this.text.Length];
	}

	/// <summary>
	/// Looks up textManagerMessage, creating the text manager through Core.Init when no valid
	/// instance exists. An empty key, or a lookup that returns an empty string, leaves Text
	/// unchanged. Assigning Text raises the Text notification only when the value differs, which
	/// invalidates layout and reallocates the arrays.
	/// </summary>
	private void UpdateTextFromManager()
	{
		if (this.textManagerMessage != string.Empty)
		{
			if (!MonoSingletonAuto<TextManager>.ValidInstance())
			{
				Core.Init();
			}
			string localizedText = TextManager.Msg(this.textManagerMessage);
			if (localizedText != string.Empty)
			{
				UIFont.ValidateString(ref localizedText);
				if (this.onFormatTextEvent != null)
				{
					this.Text = this.onFormatTextEvent(this.textManagerMessage, localizedText);
				}
				else
				{
					this.Text = localizedText;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds lineInfo by greedy word wrapping against constraintWidth. Characters come from
	/// GetCharacter without line info, so tags are skipped and push no colours. When adding a
	/// character pushes the width past the constraint and the line already holds a finished word,
	/// the line is cut at the last word end. The first word on a line is never cut, so a word wider
	/// than the constraint overflows.
	/// </summary>
	private void UpdateLineInfo(float constraintWidth, float constraintHeight)
	{
		UIFont uifont = (this.fontStyle != null) ? this.fontStyle.font : null;
		if (uifont != null)
		{
			this.lineInfo.Clear();
			if (uifont.FontMaterial == null || uifont.FontInfo == null)
			{
				uifont.Init(MonoSingletonAuto<UIManager>.Instance.Definition);
			}
			int words = 0;
			int lastWordEnd = 0;
			float lastWordEndWidth = 0f;
			float wordWidth = 0f;
			float lineWidth = 0f;
			float lineHeight = uifont.FontInfo.lineHeight;
			int lineStart = 0;
			bool inSpace = true;
			bool firstWord = true;
			char previous = '\0';
			// In scale-to-fit mode the line is measured at scale 1, so the fit ratio below comes
			// from unscaled sizes. Otherwise the font's line height is scaled here.
			if (this.singleLine && this.scaleToFit != UITextBlock.ScaleToFitType.None)
			{
				this.fontScale = 1f;
			}
			else
			{
				lineHeight *= this.fontScale;
			}
			float trailingWidth = 0f;
			int i = 0;
			for (; i < this.text.Length; i++)
			{
				char character = this.GetCharacter(ref i, null);
				if (character == ' ' || character == '\n')
				{
					if (!inSpace)
					{
						// The word ended on the previous character. lineWidth does not yet include
						// this space, so lastWordEndWidth is the width without the trailing
						// separator.
						lastWordEnd = i - 1;
						lastWordEndWidth = lineWidth;
						firstWord = false;
						words++;
					}
					inSpace = true;
					// A newline closes the line at its last word end with its current width. The
					// newline itself adds no width, and the next line starts at the following
					// character.
					if (character == '\n')
					{
						this.AddLineInfo(lineStart, lastWordEnd, words, lineWidth, lineHeight);
						firstWord = true;
						words = 0;
						wordWidth = 0f;
						lastWordEnd = 0;
						lastWordEndWidth = 0f;
						lineWidth = 0f;
						lineStart = i + 1;
						previous = '\0';
						continue;
					}
				}
				else
				{
					if (inSpace)
					{
						wordWidth = 0f;
					}
					inSpace = false;
				}
				// The width depends on the previous character as well, and is passed to
				// CharacterWidth together with the spacing mode.
				float charWidth = uifont.CharacterWidth(character, previous, this.fontSpacing) * this.fontScale;
				if (!inSpace)
				{
					wordWidth += charWidth;
				}
				lineWidth += charWidth;
				// On a wrap the line ends at the last completed word and i is set to lastWordEnd +
				// 1. The loop increment then resumes at lastWordEnd + 2, skipping one separator,
				// and that index is also the next line's start. Example: in 'ab cd' with the wrap
				// hit at 'd', lastWordEnd is 1, the line covers 0..1, and scanning resumes at
				// index 3.
				if (!this.singleLine && lineWidth + trailingWidth > constraintWidth && !firstWord)
				{
					lineWidth = lastWordEndWidth;
					this.AddLineInfo(lineStart, lastWordEnd, words, lineWidth, lineHeight);
					i = lastWordEnd + 1;
					firstWord = true;
					words = 0;
					wordWidth = 0f;
					lastWordEnd = 0;
					lastWordEndWidth = 0f;
					lineWidth = 0f;
					lineStart = i + 1;
					previous = '\0';
					trailingWidth = 0f;
				}
				else
				{
					// previous advances only when no wrap happened. After a wrap, the rescanned
					// line starts with no preceding character.
					previous = character;
				}
			}
			// Down scales only when the line overflows on either axis, Up only when it is smaller
			// on both, and Both always scales. The smaller of the two ratios is taken so the line
			// fits both ways. Example: a 200 x 20 line in a 100 x 30 box gives ratios 0.5 and 1.5,
			// so fontScale becomes 0.5 and the line becomes 100 x 10.
			if (this.singleLine && this.scaleToFit != UITextBlock.ScaleToFitType.None)
			{
				bool scale = false;
				lineWidth -= trailingWidth;
				switch (this.scaleToFit)
				{
				case UITextBlock.ScaleToFitType.Both:
					scale = true;
					break;
				case UITextBlock.ScaleToFitType.Down:
					if (lineWidth > constraintWidth || lineHeight > constraintHeight)
					{
						scale = true;
					}
					break;
				case UITextBlock.ScaleToFitType.Up:
					if (lineWidth < constraintWidth && lineHeight < constraintHeight)
					{
						scale = true;
					}
					break;
				}
				if (scale)
				{
					float widthScale = constraintWidth / lineWidth;
					float heightScale = constraintHeight / lineHeight;
					if (widthScale < heightScale)
					{
						this.fontScale = widthScale;
					}
					else
					{
						this.fontScale = heightScale;
					}
					lineWidth *= this.fontScale;
					lineHeight *= this.fontScale;
				}
			}
			// The last line runs to the end of the text and counts its final word. Empty text
			// yields one line from 0 to -1 with one word, zero width and the line height.
			this.AddLineInfo(lineStart, i - 1, ++words, lineWidth, lineHeight);
		}
	}

	/// <summary>
	/// Appends a line record after adjusting its width and height from the glyph data. With
	/// proportional spacing the last character's advance is replaced by its glyph width, so the
	/// width covers the visible glyph. A negative end index skips both adjustments.
	/// </summary>
	private void AddLineInfo(int _startIndex, int _endIndex, int _words, float _width, float _height)
	{
		UIFont uifont = (this.fontStyle != null) ? this.fontStyle.font : null;
		float yAdjust = float.PositiveInfinity;
		if (uifont != null && _endIndex >= 0)
		{
			if (_endIndex < this.text.Length)
			{
				char last = this.text[_endIndex];
				char previous = (_endIndex > 0) ? this.text[_endIndex - 1] : '\0';
				if (this.fontSpacing == UIFont.FontSpacing.Proportional)
				{
					_width += (uifont.FontInfo.CharacterInfo(last).w - uifont.CharacterWidth(last, previous, this.fontSpacing)) * this.fontScale;
				}
			}
			// Vertical packing measures the line from its highest glyph top (the smallest offsetY)
			// to its lowest bottom (offsetY + h); the bottom starts at 0, so it is never negative.
			// Example: glyphs with offsetY 2, h 14 and offsetY 4, h 10 give top 2 and bottom 16,
			// so the height is (14 + spacing) * fontScale and the stored yAdjust is -2.
			if (this.verticalPack)
			{
				float maxBottom = 0f;
				for (int i = _startIndex; i <= _endIndex; i++)
				{
					char character = this.text[i];
					float offsetY = uifont.FontInfo.CharacterInfo(character).offsetY;
					yAdjust = Mathf.Min(yAdjust, offsetY);
					maxBottom = Mathf.Max(maxBottom, uifont.FontInfo.CharacterInfo(character).h + offsetY);
				}
				// If the range held no characters the top stays infinite, so the height is kept
				// and yAdjust is stored as 0.
				if (yAdjust != float.PositiveInfinity)
				{
					_height = (maxBottom - yAdjust + UIUtility.AdjustForDefinition(this.verticalPackSpacing)) * this.fontScale;
				}
			}
		}
		// yAdjust is stored negated, so adding it to a line's y position shifts the line up by the
		// highest glyph's offset.
		UITextBlock.TextLineInfo line = new UITextBlock.TextLineInfo
		{
			startIndex = _startIndex,
			endIndex = _endIndex,
			words = _words,
			width = _width,
			height = _height,
			yAdjust = ((yAdjust != float.PositiveInfinity) ? (-yAdjust) : 0f)
		};
		this.lineInfo.Add(line);
	}

	private Size CalculateRequiredSize(Size constraintSize, bool inArrange)
	{
		Size result = new Size(0f, 0f);
		if (this.textOrientation == UITextBlock.TextOrientationType.Left || this.textOrientation == UITextBlock.TextOrientationType.Right)
		{
			this.UpdateLineInfo(constraintSize.height, constraintSize.width);
		}
		else
		{
			this.UpdateLineInfo(constraintSize.width, constraintSize.height);
		}
		// Decomposition happens only in play mode during arrange, so measure passes never create
		// or destroy GameObjects. An existing panel is emptied by removing its first child as many
		// times as it had children.
		if (Application.isPlaying && this.decompose && inArrange)
		{
			if (this.decomposedStackPanel == null)
			{
				GameObject stackPanelObject = new GameObject("StackPanel");
				this.decomposedStackPanel = stackPanelObject.AddComponent<UIStackPanel>();
				this.decomposedStackPanel.Parent = this;
				this.decomposedStackPanel.transform.parent = base.transform;
			}
			else
			{
				int count = this.decomposedStackPanel.Children.Count;
				for (int i = 0; i < count; i++)
				{
					this.decomposedStackPanel.DestroyChild(this.decomposedStackPanel.Children[0]);
				}
			}
			this.decomposedStackPanel.Width = constraintSize.width;
			this.decomposedStackPanel.Height = constraintSize.height;
		}
		using (List<UITextBlock.TextLineInfo>.Enumerator enumerator = this.lineInfo.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UITextBlock.TextLineInfo info = enumerator.Current;
				if (Application.isPlaying && this.decompose && inArrange)
				{
					// Each line becomes its own text block that carries this block's alignment,
					// orientation and font settings. Decompose is not copied and stays false on
					// the child, so the child does not decompose again. A line whose end index is
					// below its start gets no text.
					GameObject lineObject = new GameObject("Decompsed UIText");
					if (lineObject != null)
					{
						Helper.SetLayer(lineObject, base.gameObject.layer, false);
						UITextBlock lineTextBlock = lineObject.AddComponent<UITextBlock>();
						if (lineTextBlock != null)
						{
							lineTextBlock.HorizontalAlignment = this.HorizontalAlignment;
							lineTextBlock.VerticalAlignment = this.VerticalAlignment;
							lineTextBlock.TextHorizontalAlignment = this.TextHorizontalAlignment;
							lineTextBlock.TextVerticalAlignment = this.TextVerticalAlignment;
							lineTextBlock.TextOrientation = this.TextOrientation;
							lineTextBlock.FontStyle = this.FontStyle;
							lineTextBlock.FontColour = this.FontColour;
							lineTextBlock.FontSecondaryColour = this.FontSecondaryColour;
							lineTextBlock.FontTertiaryColour = this.FontTertiaryColour;
							lineTextBlock.FontScale = this.FontScale;
							lineTextBlock.FontSpacing = this.FontSpacing;
							if (info.endIndex >= info.startIndex)
							{
								lineTextBlock.Text = this.text.Substring(info.startIndex, info.endIndex + 1 - info.startIndex);
							}
							this.decomposedStackPanel.AddChild(lineTextBlock);
						}
					}
				}
				result.width = Mathf.Max(result.width, info.width);
				result.height += info.height;
			}
		}
		if (this.textOrientation == UITextBlock.TextOrientationType.Left || this.textOrientation == UITextBlock.TextOrientationType.Right)
		{
			float width = result.width;
			result.width = result.height;
			result.height = width;
		}
		return result;
	}

	/// <summary>
	/// Returns the character at i after skipping any run of tags that starts there, and moves i
	/// past them. '&lt;#hex&gt;' and '&lt;/...&gt;' are tags. Any other '&lt;', a '&lt;' at the end
	/// of the range, or a tag with no closing '&gt;' is returned as a literal '&lt;'. The range
	/// ends at info.endIndex, or at the end of the text when info is null. Tags touch colourStack
	/// only when info is given, so measurement leaves colours alone.
	/// </summary>
	private char GetCharacter(ref int i, UITextBlock.TextLineInfo info)
	{
		char character = this.text[i];
		while (character == '<')
		{
			int end;
			if (info == null)
			{
				end = this.text.Length - 1;
			}
			else
			{
				end = info.endIndex;
			}
			if (i >= end)
			{
				break;
			}
			bool tagClosed = false;
			// Colour tag: six hex digits give an opaque colour, eight take alpha from the top
			// byte. Example: '<#FF0000>' parses to 0xFF0000, so r = 1, g = 0, b = 0 and a = 1. A
			// value that fails to parse is ignored, but the tag is still skipped.
			if (this.text[i + 1] == '#')
			{
				for (int j = i + 2; j <= end; j++)
				{
					if (this.text[j] == '>')
					{
						if (info != null)
						{
							try
							{
								string hex = this.text.Substring(i + 2, j - (i + 2));
								uint value = uint.Parse(hex, NumberStyles.HexNumber);
								Color colour = default(Color);
								if (j - (i + 2) == 8)
								{
									colour.a = (float)(value >> 24 & 255U) / 255f;
								}
								else
								{
									colour.a = 1f;
								}
								colour.r = (float)(value >> 16 & 255U) / 255f;
								colour.g = (float)(value >> 8 & 255U) / 255f;
								colour.b = (float)(value & 255U) / 255f;
								this.colourStack.Push(colour);
							}
							catch
							{
							}
						}
						tagClosed = true;
						break;
					}
				}
				if (!tagClosed)
				{
					return character;
				}
			}
			else if (this.text[i + 1] == '/')
			{
				// Closing tag: any text up to '>' is accepted, and the tag pops the current
				// colour. Popping an empty stack throws, and the exception is swallowed.
				for (int j = i + 2; j <= end; j++)
				{
					if (this.text[j] == '>')
					{
						if (info != null)
						{
							try
							{
								this.colourStack.Pop();
							}
							catch
							{
							}
						}
						tagClosed = true;
						break;
					}
				}
				if (!tagClosed)
				{
					return character;
				}
			}
			else
			{
				break;
			}
			// After a tag, i moves to the character following its '>'. If that '>' is the last
			// character in the range, '\0' is returned with i on the '>'. If the following
			// character is another '<', the loop handles that tag as well.
			if (tagClosed)
			{
				i++;
				character = this.text[i];
				for (int j = i; j <= end; j++)
				{
					if (this.text[j] == '>')
					{
						if (j < end)
						{
							character = this.text[j + 1];
							i = j + 1;
						}
						else
						{
							character = '\0';
							i = j;
						}
						break;
					}
				}
			}
		}
		return character;
	}

	/// <summary>
	/// Removes decomposition output: the panel's children and the panel itself. When no panel
	/// reference is held, it destroys every child GameObject of this transform instead.
	/// Object.Destroy defers destruction to the end of the frame, so childCount does not shrink
	/// during the loop.
	/// </summary>
	private void DestroyDecomposedStackPanel()
	{
		if (this.decomposedStackPanel)
		{
			int count = this.decomposedStackPanel.Children.Count;
			for (int i = 0; i < count; i++)
			{
				this.decomposedStackPanel.DestroyChild(this.decomposedStackPanel.Children[0]);
			}
			base.DestroyChild(this.decomposedStackPanel);
			this.decomposedStackPanel = null;
		}
		else
		{
			for (int j = 0; j < base.transform.childCount; j++)
			{
				Transform child = base.transform.GetChild(j);
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Initialises lazily when no mesh exists yet, then measures without decomposing. An existing
	/// decomposed panel is measured with the full constraint.
	/// </summary>
	protected override Size MeasureOverride(Size constraintSize)
	{
		if (!this.sharedMesh)
		{
			this.Initialise();
		}
		Size result = this.CalculateRequiredSize(constraintSize, false);
		if (this.decompose && this.decomposedStackPanel)
		{
			this.decomposedStackPanel.Measure(constraintSize);
		}
		return result;
	}

	/// <summary>
	/// Recomputes layout against the arranged size, and this is the pass where decomposition
	/// happens. Stretch alignment takes the full arranged extent on that axis, and the result is
	/// clamped to the arranged size either way. The panel is arranged over the whole box at the
	/// origin.
	/// </summary>
	protected override Size ArrangeOverride(Size arrangeSize)
	{
		if (!this.sharedMesh)
		{
			this.Initialise();
		}
		Size size = this.CalculateRequiredSize(arrangeSize, true);
		if (this.horizontalAlignment == UIElement.HorizontalAlignmentType.Stretch)
		{
			size.width = arrangeSize.width;
		}
		if (this.verticalAlignment == UIElement.VerticalAlignmentType.Stretch)
		{
			size.height = arrangeSize.height;
		}
		size.width = Mathf.Min(arrangeSize.width, size.width);
		size.height = Mathf.Min(arrangeSize.height, size.height);
		if (this.decompose && this.decomposedStackPanel)
		{
			UnityEngine.Rect finalRect = new UnityEngine.Rect(0f, 0f, arrangeSize.width, arrangeSize.height);
			this.decomposedStackPanel.Arrange(finalRect);
		}
		return size;
	}

	/// <summary>
	/// The renderer's enabled flag is synced with hierarchy visibility once after each Initialise.
	/// A decomposed panel is invalidated and rendered here as well.
	/// </summary>
	protected override void RenderOverride()
	{
		if (this.updateRendererEnabled)
		{
			this.meshRenderer.enabled = this.GetIsVisibleInHierarchy();
			this.updateRendererEnabled = false;
		}
		if (this.decompose && this.decomposedStackPanel)
		{
			this.decomposedStackPanel.Invalidate(UIElement.InvalidateFlags.Render);
			this.decomposedStackPanel.Render(false);
		}
	}

	/// <summary>
	/// Turns lineInfo into per-glyph quads and then writes the mesh. vertices holds x, y, width and
	/// height in a y-down layout space relative to the pivot; uvs holds atlas x, y, width and
	/// height as fractions of scaleW and scaleH; colours holds the tag colour. With
	/// ClipStatus.Total no glyphs are laid out and the mesh is only cleared. Partial clips each
	/// quad against the clip polygon; Inside writes whole quads into cached arrays.
	/// </summary>
	protected override void BuildMesh(UIClipper.ClipStatus clipStatus)
	{
		if (this.decompose && this.decomposedStackPanel)
		{
			if (this.sharedMesh != null)
			{
				this.sharedMesh.Clear();
			}
			return;
		}
		UIFont uifont = (this.fontStyle != null) ? this.fontStyle.font : null;
		if (uifont != null)
		{
			if (clipStatus != UIClipper.ClipStatus.Total)
			{
				float lineOffset = 0f;
				float totalHeight = 0f;
				int charIndex = 0;
				// The colour stack restarts with white on each build, so text outside tags is
				// white before the material tint. GetCharacter pushes and pops colours as tags
				// pass.
				this.colourStack.Clear();
				this.colourStack.Push(Color.white);
				if (!this.sharedMesh)
				{
					this.Initialise();
				}
				if (uifont.FontMaterial == null)
				{
					uifont.Init(MonoSingletonAuto<UIManager>.Instance.Definition);
				}
				// _OutlineColor takes the secondary colour. _ShadowColor takes the secondary
				// colour when the material has no outline property, and the tertiary colour when
				// it has one.
				if (this.meshRenderer)
				{
					this.meshRenderer.sharedMaterial.SetColor("_TintColor", this.fontColour);
					if (this.meshRenderer.sharedMaterial.HasProperty("_OutlineColor"))
					{
						this.meshRenderer.sharedMaterial.SetColor("_OutlineColor", this.fontSecondaryColour);
					}
					if (this.meshRenderer.sharedMaterial.HasProperty("_ShadowColor"))
					{
						if (!this.meshRenderer.sharedMaterial.HasProperty("_OutlineColor"))
						{
							this.meshRenderer.sharedMaterial.SetColor("_ShadowColor", this.fontSecondaryColour);
						}
						else
						{
							this.meshRenderer.sharedMaterial.SetColor("_ShadowColor", this.fontTertiaryColour);
						}
					}
				}
				// totalHeight, the sum of line heights, is what vertical Center and Bottom
				// alignment position against.
				foreach (UITextBlock.TextLineInfo textLineInfo in this.lineInfo)
				{
					totalHeight += textLineInfo.height;
				}
				switch (this.textOrientation)
				{
				case UITextBlock.TextOrientationType.Normal:
					foreach (UITextBlock.TextLineInfo line in this.lineInfo)
					{
						// Each line starts at the top-left of the render box relative to the
						// pivot. Example: pivot (0.5, 0.5) on a 100 x 40 box starts at (-50, -20).
						Vector2 position = new Vector2(-this.renderTransform.pivot.x * this._renderSize.width, -this.renderTransform.pivot.y * this._renderSize.height);
						char previous = '\0';
						float justifySpacing = 0f;
						switch (this.textHorizontalAlignment)
						{
						case UITextBlock.TextHorizontalAlignmentType.Left:
							position.x = position.x;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Center:
							position.x += (this._renderSize.width - line.width) / 2f;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Right:
							position.x += this._renderSize.width - line.width;
							break;
						// Justify spreads the spare width over the gaps between words and adds it
						// after every space glyph. Example: a render width of 100 and an 80-wide
						// line with 3 words give 10 per space. A line with one word stays
						// left-aligned.
						case UITextBlock.TextHorizontalAlignmentType.Justify:
							position.x = position.x;
							if (line.words > 1)
							{
								justifySpacing = (this._renderSize.width - line.width) / (float)(line.words - 1);
							}
							break;
						}
						switch (this.textVerticalAlignment)
						{
						case UITextBlock.TextVerticalAlignmentType.Top:
							position.y += lineOffset;
							break;
						case UITextBlock.TextVerticalAlignmentType.Center:
							position.y += lineOffset + (this._renderSize.height - totalHeight) / 2f;
							break;
						case UITextBlock.TextVerticalAlignmentType.Bottom:
							position.y += lineOffset + (this._renderSize.height - totalHeight);
							break;
						}
						if (this.verticalPack)
						{
							position.y += line.yAdjust;
						}
						for (int i = line.startIndex; i <= line.endIndex; i++)
						{
							char character = this.GetCharacter(ref i, line);
							UIFont.CharInformation charInformation = uifont.FontInfo.CharacterInfo(character);
							// Kerning is looked up on the previous glyph, keyed by the character
							// code at i. The first glyph of a line instead subtracts its offsetX,
							// so its visible left edge lands on the line start.
							if (previous != '\0')
							{
								int kerning;
								if (uifont.FontInfo.CharacterInfo(previous).kerningInfo.TryGetValue((int)this.text[i], out kerning))
								{
									position.x += (float)kerning * this.fontScale;
								}
							}
							else
							{
								position.x -= (float)charInformation.offsetX * this.fontScale;
							}
							// '¡' gets its origin at the far corner and a negative width and
							// height, so its texture is laid down turned half a turn.
							if (character != '¡')
							{
								this.vertices[charIndex] = new Vector4(position.x + (float)charInformation.offsetX * this.fontScale, position.y + (float)charInformation.offsetY * this.fontScale, (float)charInformation.w * this.fontScale, (float)charInformation.h * this.fontScale);
							}
							else
							{
								this.vertices[charIndex] = new Vector4(position.x + (float)charInformation.w * this.fontScale - (float)charInformation.offsetX * this.fontScale, position.y + (float)charInformation.h * this.fontScale + (float)charInformation.offsetY * this.fontScale, -(float)charInformation.w * this.fontScale, -(float)charInformation.h * this.fontScale);
							}
							this.uvs[charIndex] = new Vector4(charInformation.posX / uifont.FontInfo.scaleW, charInformation.posY / uifont.FontInfo.scaleH, charInformation.w / uifont.FontInfo.scaleW, charInformation.h / uifont.FontInfo.scaleH);
							if (this.colourStack.Count > 0)
							{
								this.colours[charIndex] = this.colourStack.Peek();
							}
							else
							{
								this.colours[charIndex] = Color.white;
							}
							// The pen advances by the scaled advanceX, and spaces also receive the
							// justify spacing.
							position.x += (float)charInformation.advanceX * this.fontScale;
							if (character == ' ')
							{
								position.x += justifySpacing;
							}
							previous = character;
							charIndex++;
						}
						lineOffset += line.height;
					}
					break;
				// Right orientation: each line starts at the right edge, and its glyphs advance
				// down the y axis; later lines step left by lineOffset. Horizontal alignment acts
				// along the height and vertical alignment along the width. Quads store the negated
				// scaled h as their width and w as their height.
				case UITextBlock.TextOrientationType.Right:
					foreach (UITextBlock.TextLineInfo line in this.lineInfo)
					{
						Vector2 position = new Vector2(-this.renderTransform.pivot.x * this._renderSize.width, -this.renderTransform.pivot.y * this._renderSize.height);
						char previous = '\0';
						float justifySpacing = 0f;
						position.x += RenderSize.width;
						switch (this.textHorizontalAlignment)
						{
						case UITextBlock.TextHorizontalAlignmentType.Left:
							position.y = position.y;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Center:
							position.y += (this._renderSize.height - line.width) / 2f;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Right:
							position.y += this._renderSize.height - line.width;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Justify:
							position.y = position.y;
							if (line.words > 1)
							{
								justifySpacing = (this._renderSize.height - line.width) / (float)(line.words - 1);
							}
							break;
						}
						switch (this.textVerticalAlignment)
						{
						case UITextBlock.TextVerticalAlignmentType.Top:
							position.x -= lineOffset;
							break;
						case UITextBlock.TextVerticalAlignmentType.Center:
							position.x -= lineOffset + (this._renderSize.width - totalHeight) / 2f;
							break;
						case UITextBlock.TextVerticalAlignmentType.Bottom:
							position.x -= lineOffset + (this._renderSize.width - totalHeight);
							break;
						}
						if (this.verticalPack)
						{
							position.x -= line.yAdjust;
						}
						for (int i = line.startIndex; i <= line.endIndex; i++)
						{
							char character = this.GetCharacter(ref i, line);
							UIFont.CharInformation charInformation = uifont.FontInfo.CharacterInfo(character);
							if (previous != '\0')
							{
								int kerning;
								if (uifont.FontInfo.CharacterInfo(previous).kerningInfo.TryGetValue((int)this.text[i], out kerning))
								{
									position.y += (float)kerning * this.fontScale;
								}
							}
							else
							{
								position.y -= (float)charInformation.offsetX * this.fontScale;
							}
							this.vertices[charIndex] = new Vector4(position.x - (float)charInformation.offsetY * this.fontScale, position.y + (float)charInformation.offsetX * this.fontScale, -(float)charInformation.h * this.fontScale, (float)charInformation.w * this.fontScale);
							this.uvs[charIndex] = new Vector4(charInformation.posX / uifont.FontInfo.scaleW, charInformation.posY / uifont.FontInfo.scaleH, charInformation.w / uifont.FontInfo.scaleW, charInformation.h / uifont.FontInfo.scaleH);
							if (this.colourStack.Count > 0)
							{
								this.colours[charIndex] = this.colourStack.Peek();
							}
							else
							{
								this.colours[charIndex] = Color.white;
							}
							position.y += (float)charInformation.advanceX * this.fontScale;
							if (character == ' ')
							{
								position.y += justifySpacing;
							}
							previous = character;
							charIndex++;
						}
						lineOffset += line.height;
					}
					break;
				// Left orientation mirrors Right: lines start at the bottom edge with glyphs
				// advancing up (y decreasing), and later lines step right. Kerning and the first
				// glyph's offsetX are applied in the upward direction.
				case UITextBlock.TextOrientationType.Left:
					foreach (UITextBlock.TextLineInfo line in this.lineInfo)
					{
						Vector2 position = new Vector2(-this.renderTransform.pivot.x * this._renderSize.width, -this.renderTransform.pivot.y * this._renderSize.height);
						char previous = '\0';
						float justifySpacing = 0f;
						position.y += this._renderSize.height;
						switch (this.textHorizontalAlignment)
						{
						case UITextBlock.TextHorizontalAlignmentType.Left:
							position.y = position.y;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Center:
							position.y -= (this._renderSize.height - line.width) / 2f;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Right:
							position.y -= this._renderSize.height - line.width;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Justify:
							position.y = position.y;
							if (line.words > 1)
							{
								justifySpacing = (this._renderSize.height - line.width) / (float)(line.words - 1);
							}
							break;
						}
						switch (this.textVerticalAlignment)
						{
						case UITextBlock.TextVerticalAlignmentType.Top:
							position.x += lineOffset;
							break;
						case UITextBlock.TextVerticalAlignmentType.Center:
							position.x += lineOffset + (this._renderSize.width - totalHeight) / 2f;
							break;
						case UITextBlock.TextVerticalAlignmentType.Bottom:
							position.x += lineOffset + (this._renderSize.width - totalHeight);
							break;
						}
						if (this.verticalPack)
						{
							position.x += line.yAdjust;
						}
						for (int i = line.startIndex; i <= line.endIndex; i++)
						{
							char character = this.GetCharacter(ref i, line);
							UIFont.CharInformation charInformation = uifont.FontInfo.CharacterInfo(character);
							if (previous != '\0')
							{
								int kerning;
								if (uifont.FontInfo.CharacterInfo(previous).kerningInfo.TryGetValue((int)this.text[i], out kerning))
								{
									position.y -= (float)kerning * this.fontScale;
								}
							}
							else
							{
								position.y += (float)charInformation.offsetX * this.fontScale;
							}
							this.vertices[charIndex] = new Vector4(position.x + (float)charInformation.offsetY * this.fontScale, position.y - (float)charInformation.offsetX * this.fontScale, (float)charInformation.h * this.fontScale, (float)charInformation.w * this.fontScale);
							this.uvs[charIndex] = new Vector4(charInformation.posX / uifont.FontInfo.scaleW, charInformation.posY / uifont.FontInfo.scaleH, charInformation.w / uifont.FontInfo.scaleW, charInformation.h / uifont.FontInfo.scaleH);
							if (this.colourStack.Count > 0)
							{
								this.colours[charIndex] = this.colourStack.Peek();
							}
							else
							{
								this.colours[charIndex] = Color.white;
							}
							position.y -= (float)charInformation.advanceX * this.fontScale;
							if (character == ' ')
							{
								position.y -= justifySpacing;
							}
							previous = character;
							charIndex++;
						}
						lineOffset += line.height;
					}
					break;
				// UpsideDown: each line starts at the right edge and at the bottom minus its own
				// height. Glyphs advance leftward and later lines step upward. Quads use negative
				// width and height, with y measured from the line's bottom.
				case UITextBlock.TextOrientationType.UpsideDown:
					foreach (UITextBlock.TextLineInfo line in this.lineInfo)
					{
						Vector2 position = new Vector2(-this.renderTransform.pivot.x * this._renderSize.width, -this.renderTransform.pivot.y * this._renderSize.height);
						char previous = '\0';
						float justifySpacing = 0f;
						position.y += RenderSize.height - line.height;
						position.x += RenderSize.width;
						switch (this.textHorizontalAlignment)
						{
						case UITextBlock.TextHorizontalAlignmentType.Left:
							position.x = position.x;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Center:
							position.x -= (this._renderSize.width - line.width) / 2f;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Right:
							position.x -= this._renderSize.width - line.width;
							break;
						case UITextBlock.TextHorizontalAlignmentType.Justify:
							position.x = position.x;
							if (line.words > 1)
							{
								justifySpacing = (this._renderSize.width - line.width) / (float)(line.words - 1);
							}
							break;
						}
						switch (this.textVerticalAlignment)
						{
						case UITextBlock.TextVerticalAlignmentType.Top:
							position.y -= lineOffset;
							break;
						case UITextBlock.TextVerticalAlignmentType.Center:
							position.y -= lineOffset + (this._renderSize.height - totalHeight) / 2f;
							break;
						case UITextBlock.TextVerticalAlignmentType.Bottom:
							position.y -= lineOffset + (this._renderSize.height - totalHeight);
							break;
						}
						if (this.verticalPack)
						{
							position.y += line.yAdjust;
						}
						for (int i = line.startIndex; i <= line.endIndex; i++)
						{
							char character = this.GetCharacter(ref i, line);
							UIFont.CharInformation charInformation = uifont.FontInfo.CharacterInfo(character);
							if (previous != '\0')
							{
								int kerning;
								if (uifont.FontInfo.CharacterInfo(previous).kerningInfo.TryGetValue((int)this.text[i], out kerning))
								{
									position.x -= (float)kerning * this.fontScale;
								}
							}
							else
							{
								position.x += (float)charInformation.offsetX * this.fontScale;
							}
							this.vertices[charIndex] = new Vector4(position.x - (float)charInformation.offsetX * this.fontScale, (position.y + line.height) - (float)charInformation.offsetY * this.fontScale, -(float)charInformation.w * this.fontScale, -(float)charInformation.h * this.fontScale);
							this.uvs[charIndex] = new Vector4(charInformation.posX / uifont.FontInfo.scaleW, charInformation.posY / uifont.FontInfo.scaleH, charInformation.w / uifont.FontInfo.scaleW, charInformation.h / uifont.FontInfo.scaleH);
							if (this.colourStack.Count > 0)
							{
								this.colours[charIndex] = this.colourStack.Peek();
							}
							else
							{
								this.colours[charIndex] = Color.white;
							}
							position.x -= (float)charInformation.advanceX * this.fontScale;
							if (character == ' ')
							{
								position.x -= justifySpacing;
							}
							previous = character;
							charIndex++;
						}
						lineOffset += line.height;
					}
					break;
				}
			}
			// The mesh is cleared before refilling, so a block that is totally clipped ends up
			// with an empty mesh.
			if (this.sharedMesh != null)
			{
				this.sharedMesh.Clear();
			}
			// Partial clipping: each slot's four corners and UVs go to UIClipper.ClipVertices
			// against the UI manager's clip polygon converted for this element. The returned
			// triangle indices are offset by the count of vertices already gathered. The flag
			// passed is true only for Left and Right. A slot whose clip returns null vertices adds
			// nothing.
			if (clipStatus == UIClipper.ClipStatus.Partial)
			{
				Vector2[] clipPolygon = UIClipper.ConvertClipPolygonToClipSpace(this, MonoSingletonAuto<UIManager>.Instance.GetClipPolygon());
				Vector2[] quadVertices = new Vector2[4];
				Vector2[] quadUVs = new Vector2[4];
				Vector3[] clippedVertices = null;
				Vector2[] clippedUVs = null;
				int[] clippedTriangles = null;
				// Capacities are per-slot estimates; the lists grow if a clipped polygon needs
				// more room.
				List<Vector3> vertexList = new List<Vector3>(this.vertices.Length * 6);
				List<Vector2> uvList = new List<Vector2>(this.vertices.Length * 6);
				List<Color> colourList = new List<Color>(this.vertices.Length * 6);
				List<int> triangleList = new List<int>(this.vertices.Length * 9);
				for (int j = 0; j < this.vertices.Length; j++)
				{
					switch (this.textOrientation)
					{
					case UITextBlock.TextOrientationType.Normal:
						quadVertices[0].Set(this.vertices[j].x, this.vertices[j].y);
						quadVertices[1].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y);
						quadVertices[2].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y + this.vertices[j].w);
						quadVertices[3].Set(this.vertices[j].x, this.vertices[j].y + this.vertices[j].w);
						quadUVs[0].Set(this.uvs[j].x, this.uvs[j].y);
						quadUVs[1].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y);
						quadUVs[2].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y + this.uvs[j].w);
						quadUVs[3].Set(this.uvs[j].x, this.uvs[j].y + this.uvs[j].w);
						UIClipper.ClipVertices(quadVertices, quadUVs, clipPolygon, out clippedVertices, out clippedUVs, out clippedTriangles, false);
						break;
					case UITextBlock.TextOrientationType.Left:
						quadVertices[0].Set(this.vertices[j].x, this.vertices[j].y);
						quadVertices[1].Set(this.vertices[j].x, this.vertices[j].y - this.vertices[j].w);
						quadVertices[2].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y - this.vertices[j].w);
						quadVertices[3].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y);
						quadUVs[0].Set(this.uvs[j].x, this.uvs[j].y);
						quadUVs[1].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y);
						quadUVs[2].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y + this.uvs[j].w);
						quadUVs[3].Set(this.uvs[j].x, this.uvs[j].y + this.uvs[j].w);
						UIClipper.ClipVertices(quadVertices, quadUVs, clipPolygon, out clippedVertices, out clippedUVs, out clippedTriangles, true);
						break;
					case UITextBlock.TextOrientationType.Right:
						quadVertices[0].Set(this.vertices[j].x, this.vertices[j].y);
						quadVertices[1].Set(this.vertices[j].x, this.vertices[j].y + this.vertices[j].w);
						quadVertices[2].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y + this.vertices[j].w);
						quadVertices[3].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y);
						quadUVs[0].Set(this.uvs[j].x, this.uvs[j].y);
						quadUVs[1].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y);
						quadUVs[2].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y + this.uvs[j].w);
						quadUVs[3].Set(this.uvs[j].x, this.uvs[j].y + this.uvs[j].w);
						UIClipper.ClipVertices(quadVertices, quadUVs, clipPolygon, out clippedVertices, out clippedUVs, out clippedTriangles, true);
						break;
					case UITextBlock.TextOrientationType.UpsideDown:
						quadVertices[0].Set(this.vertices[j].x, this.vertices[j].y);
						quadVertices[1].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y);
						quadVertices[2].Set(this.vertices[j].x + this.vertices[j].z, this.vertices[j].y + this.vertices[j].w);
						quadVertices[3].Set(this.vertices[j].x, this.vertices[j].y + this.vertices[j].w);
						quadUVs[0].Set(this.uvs[j].x, this.uvs[j].y);
						quadUVs[1].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y);
						quadUVs[2].Set(this.uvs[j].x + this.uvs[j].z, this.uvs[j].y + this.uvs[j].w);
						quadUVs[3].Set(this.uvs[j].x, this.uvs[j].y + this.uvs[j].w);
						UIClipper.ClipVertices(quadVertices, quadUVs, clipPolygon, out clippedVertices, out clippedUVs, out clippedTriangles, false);
						break;
					}
					if (clippedVertices != null)
					{
						for (int k = 0; k < clippedTriangles.Length; k++)
						{
							triangleList.Add(clippedTriangles[k] + vertexList.Count);
						}
						vertexList.AddRange(clippedVertices);
						uvList.AddRange(clippedUVs);
						for (int l = 0; l < clippedVertices.Length; l++)
						{
							// Every vertex of a clipped piece takes that slot's colour halved, the
							// same as in the unclipped path.
							colourList.Add(this.colours[j] * 0.5f);
						}
					}
				}
				this.sharedMesh.vertices = vertexList.ToArray();
				this.sharedMesh.uv = uvList.ToArray();
				this.sharedMesh.triangles = triangleList.ToArray();
				this.sharedMesh.colors = colourList.ToArray();
			}
			else if (clipStatus == UIClipper.ClipStatus.Inside)
			{
				// The cached mesh arrays are reallocated only when the slot count changes, with
				// four vertices and six indices per slot.
				if (this.meshVertices == null || this.meshVertices.Length != this.vertices.Length * 4)
				{
					this.meshVertices = new Vector3[this.vertices.Length * 4];
					this.meshUVs = new Vector2[this.vertices.Length * 4];
					this.meshColours = new Color[this.vertices.Length * 4];
					this.meshTriangles = new int[this.vertices.Length * 6];
				}
				for (int m = 0; m < this.vertices.Length; m++)
				{
					int vertexStart = m * 4;
					int triangleStart = m * 6;
					Vector4 vertex = this.vertices[m];
					Vector4 uv = this.uvs[m];
					Color color = this.colours[m] * 0.5f;
					// Layout y is negated to become mesh y, and each v is flipped with 1 - v,
					// because Unity texture coordinates start at the bottom.
					switch (this.textOrientation)
					{
					case UITextBlock.TextOrientationType.Normal:
						this.meshVertices[vertexStart] = new Vector3(vertex[0], -vertex[1], 0f);
						this.meshVertices[vertexStart + 1] = new Vector3(vertex[0] + vertex[2], -vertex[1], 0f);
						this.meshVertices[vertexStart + 2] = new Vector3(vertex[0] + vertex[2], -(vertex[1] + vertex[3]), 0f);
						this.meshVertices[vertexStart + 3] = new Vector3(vertex[0], -(vertex[1] + vertex[3]), 0f);
						this.meshUVs[vertexStart] = new Vector2(uv[0], 1f - uv[1]);
						this.meshUVs[vertexStart + 1] = new Vector2(uv[0] + uv[2], 1f - uv[1]);
						this.meshUVs[vertexStart + 2] = new Vector2(uv[0] + uv[2], 1f - (uv[1] + uv[3]));
						this.meshUVs[vertexStart + 3] = new Vector2(uv[0], 1f - (uv[1] + uv[3]));
						break;
					// In Left the UV corners are assigned one step around from the quad corners,
					// so the glyph image is rotated within its quad.
					case UITextBlock.TextOrientationType.Left:
						this.meshVertices[vertexStart] = new Vector3(vertex[0], -(vertex[1] - vertex[3]), 0f);
						this.meshVertices[vertexStart + 1] = new Vector3(vertex[0] + vertex[2], -(vertex[1] - vertex[3]), 0f);
						this.meshVertices[vertexStart + 2] = new Vector3(vertex[0] + vertex[2], -vertex[1], 0f);
						this.meshVertices[vertexStart + 3] = new Vector3(vertex[0], -vertex[1], 0f);
						this.meshUVs[vertexStart] = new Vector2(uv[0] + uv[2], 1f - uv[1]);
						this.meshUVs[vertexStart + 1] = new Vector2(uv[0] + uv[2], 1f - (uv[1] + uv[3]));
						this.meshUVs[vertexStart + 2] = new Vector2(uv[0], 1f - (uv[1] + uv[3]));
						this.meshUVs[vertexStart + 3] = new Vector2(uv[0], 1f - uv[1]);
						break;
					case UITextBlock.TextOrientationType.Right:
						this.meshVertices[vertexStart] = new Vector3(vertex[0], -vertex[1], 0f);
						this.meshVertices[vertexStart + 1] = new Vector3(vertex[0], -(vertex[1] + vertex[3]), 0f);
						this.meshVertices[vertexStart + 2] = new Vector3(vertex[0] + vertex[2], -(vertex[1] + vertex[3]), 0f);
						this.meshVertices[vertexStart + 3] = new Vector3(vertex[0] + vertex[2], -vertex[1], 0f);
						this.meshUVs[vertexStart] = new Vector2(uv[0], 1f - uv[1]);
						this.meshUVs[vertexStart + 1] = new Vector2(uv[0] + uv[2], 1f - uv[1]);
						this.meshUVs[vertexStart + 2] = new Vector2(uv[0] + uv[2], 1f - (uv[1] + uv[3]));
						this.meshUVs[vertexStart + 3] = new Vector2(uv[0], 1f - (uv[1] + uv[3]));
						break;
					case UITextBlock.TextOrientationType.UpsideDown:
						this.meshVertices[vertexStart] = new Vector3(vertex[0], -vertex[1], 0f);
						this.meshVertices[vertexStart + 1] = new Vector3(vertex[0] + vertex[2], -vertex[1], 0f);
						this.meshVertices[vertexStart + 2] = new Vector3(vertex[0] + vertex[2], -(vertex[1] + vertex[3]), 0f);
						this.meshVertices[vertexStart + 3] = new Vector3(vertex[0], -(vertex[1] + vertex[3]), 0f);
						this.meshUVs[vertexStart] = new Vector2(uv[0], 1f - uv[1]);
						this.meshUVs[vertexStart + 1] = new Vector2(uv[0] + uv[2], 1f - uv[1]);
						this.meshUVs[vertexStart + 2] = new Vector2(uv[0] + uv[2], 1f - (uv[1] + uv[3]));
						this.meshUVs[vertexStart + 3] = new Vector2(uv[0], 1f - (uv[1] + uv[3]));
						break;
					}
					// All four corners share the halved glyph colour, and the quad is split into
					// the triangles (0, 1, 2) and (2, 3, 0).
					this.meshColours[vertexStart] = color;
					this.meshColours[vertexStart + 1] = color;
					this.meshColours[vertexStart + 2] = color;
					this.meshColours[vertexStart + 3] = color;
					this.meshTriangles[triangleStart] = vertexStart;
					this.meshTriangles[triangleStart + 1] = vertexStart + 1;
					this.meshTriangles[triangleStart + 2] = vertexStart + 2;
					this.meshTriangles[triangleStart + 3] = vertexStart + 2;
					this.meshTriangles[triangleStart + 4] = vertexStart + 3;
					this.meshTriangles[triangleStart + 5] = vertexStart;
				}
				this.sharedMesh.vertices = this.meshVertices;
				this.sharedMesh.uv = this.meshUVs;
				this.sharedMesh.triangles = this.meshTriangles;
				this.sharedMesh.colors = this.meshColours;
			}
		}
	}

	/// <summary>
	/// Raw string including inline tags; its length sizes the per-character arrays.
	/// </summary>
	[SerializeField]
	protected string text = string.Empty;

	[SerializeField]
	protected string textManagerMessage = string.Empty;

	[SerializeField]
	protected bool singleLine;

	[SerializeField]
	protected UITextBlock.ScaleToFitType scaleToFit;

	[SerializeField]
	protected bool verticalPack;

	[SerializeField]
	protected float verticalPackSpacing;

	[SerializeField]
	protected UITextBlock.TextHorizontalAlignmentType textHorizontalAlignment;

	[SerializeField]
	protected UITextBlock.TextVerticalAlignmentType textVerticalAlignment;

	[SerializeField]
	protected UITextBlock.TextOrientationType textOrientation;

	[SerializeField]
	protected UIFontStyle fontStyle;

	[SerializeField]
	protected Color fontColour = Color.white;

	[SerializeField]
	protected Color fontSecondaryColour = Color.black;

	[SerializeField]
	protected Color fontTertiaryColour = new Color(0f, 0f, 0f, 0.5f);

	[SerializeField]
	protected float fontScale = 1f;

	[SerializeField]
	protected UIFont.FontSpacing fontSpacing;

	[SerializeField]
	protected bool decompose;

	[SerializeField]
	protected bool castShadows;

	[SerializeField]
	protected bool receiveShadows;

	/// <summary>
	/// Owned by this block. When it is missing, layout and BuildMesh call Initialise.
	/// </summary>
	private Mesh sharedMesh;

	/// <summary>
	/// Per-block copy of the font material, replaced on each Initialise and destroyed in OnDestroy.
	/// </summary>
	private Material sharedMaterial;

	private MeshFilter meshFilter;

	private MeshRenderer meshRenderer;

	/// <summary>
	/// Created during arranging when Decompose is on. While it exists, BuildMesh leaves this
	/// block's own mesh empty.
	/// </summary>
	private UIStackPanel decomposedStackPanel;

	/// <summary>
	/// Colours from inline tags during BuildMesh; the top colour tints each glyph.
	/// </summary>
	private Stack<Color> colourStack = new Stack<Color>();

	/// <summary>
	/// Wrapped lines from the last UpdateLineInfo, which BuildMesh reads.
	/// </summary>
	private List<UITextBlock.TextLineInfo> lineInfo = new List<UITextBlock.TextLineInfo>();

	/// <summary>
	/// Per-character-slot glyph boxes, filled by BuildMesh along with uvs and colours.
	/// </summary>
	private Vector4[] vertices;

	private Vector4[] uvs;

	private Color[] colours;

	/// <summary>
	/// Reused buffers for unclipped builds, sized at four vertices per slot.
	/// </summary>
	private Vector3[] meshVertices;

	private int[] meshTriangles;

	private Vector2[] meshUVs;

	private Color[] meshColours;

	/// <summary>
	/// Set by Initialise and cleared by RenderOverride after it syncs the renderer's enabled state.
	/// </summary>
	private bool updateRendererEnabled;

	/// <summary>
	/// Sets which way a single line may be rescaled to fit its box. None leaves the scale alone,
	/// Down only shrinks an overflowing line, Up only grows a line that is smaller on both axes,
	/// and Both always fits.
	/// </summary>
	public enum ScaleToFitType
	{
		None,
		Down,
		Up,
		Both
	}

	/// <summary>
	/// Describes one wrapped line: an inclusive raw-text index range (0 to -1 for empty text), the
	/// word count used by Justify, the scaled width and height, and the vertical-pack shift.
	/// </summary>
	private sealed class TextLineInfo
	{
		public int startIndex;

		public int endIndex;

		public int words;

		public float width;

		public float height;

		public float yAdjust;
	}

	/// <summary>
	/// Justify spreads spare width over the spaces of lines with more than one word. Left, Center
	/// and Right only offset the whole line.
	/// </summary>
	public enum TextHorizontalAlignmentType
	{
		Left,
		Center,
		Right,
		Justify
	}

	/// <summary>
	/// Positions the stack of lines as a whole against the total line height.
	/// </summary>
	public enum TextVerticalAlignmentType
	{
		Top,
		Center,
		Bottom
	}

	/// <summary>
	/// Sets the direction text runs in BuildMesh. Normal runs left to right; Right runs down the
	/// box with lines stepping left; Left runs up the box with lines stepping right; UpsideDown
	/// runs right to left with lines stepping up.
	/// </summary>
	public enum TextOrientationType
	{
		Normal,
		Right,
		Left,
		UpsideDown
	}
}
