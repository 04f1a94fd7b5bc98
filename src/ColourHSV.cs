using UnityEngine;

/// <summary>
/// A colour as hue, saturation and value, each from 0 to 1, plus alpha.
/// </summary>
public struct ColourHSV
{
	public float h;
	public float s;
	public float v;
	public float a;

	public ColourHSV(float h, float s, float v, float a)
	{
		this.h = h;
		this.s = s;
		this.v = v;
		this.a = a;
	}

	public ColourHSV(Color colour)
	{
		float max = Mathf.Max(colour.r, Mathf.Max(colour.g, colour.b));
		float range = max - Mathf.Min(colour.r, Mathf.Min(colour.g, colour.b));
		h = 0f;
		// Grey has no hue and keeps 0.
		if (range > 0f)
		{
			if (max == colour.r)
				h = (colour.g - colour.b) / range;
			else if (max == colour.g)
				h = 2f + (colour.b - colour.r) / range;
			else
				h = 4f + (colour.r - colour.g) / range;
			h /= 6f;
			if (h < 0f)
				h += 1f;
		}
		s = (max > 0f) ? range / max : 0f;
		v = max;
		a = colour.a;
	}

	public void ToColour(out Color colour)
	{
		// The hue wraps, so 1 is red again.
		float sector = (h - Mathf.Floor(h)) * 6f;
		int i = (int)sector;
		float f = sector - i;
		float p = v * (1f - s);
		float q = v * (1f - s * f);
		float t = v * (1f - s * (1f - f));
		switch (i)
		{
		case 0: colour = new Color(v, t, p, a); break;
		case 1: colour = new Color(q, v, p, a); break;
		case 2: colour = new Color(p, v, t, a); break;
		case 3: colour = new Color(p, q, v, a); break;
		case 4: colour = new Color(t, p, v, a); break;
		default: colour = new Color(v, p, q, a); break;
		}
	}
}
