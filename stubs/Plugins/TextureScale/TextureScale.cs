// Stand-in for the TextureScale script: resizes a texture in place by bilinear sampling.
using UnityEngine;

public class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		Color[] texColors = tex.GetPixels();
		int width = tex.width;
		int height = tex.height;
		Color[] newColors = new Color[newWidth * newHeight];

		// The corner pixels of the new texture sample the corner pixels of the old one.
		float ratioX = newWidth > 1 ? (width - 1) / (float)(newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (height - 1) / (float)(newHeight - 1) : 0f;

		for (int y = 0; y < newHeight; y++)
		{
			float fy = y * ratioY;
			int y0 = (int)fy;
			int y1 = Mathf.Min(y0 + 1, height - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float fx = x * ratioX;
				int x0 = (int)fx;
				int x1 = Mathf.Min(x0 + 1, width - 1);
				Color row0 = Color.Lerp(texColors[y0 * width + x0], texColors[y0 * width + x1], fx - x0);
				Color row1 = Color.Lerp(texColors[y1 * width + x0], texColors[y1 * width + x1], fx - x0);
				newColors[y * newWidth + x] = Color.Lerp(row0, row1, fy - y0);
			}
		}

		tex.Resize(newWidth, newHeight);
		tex.SetPixels(newColors);
		tex.Apply();
	}
}
