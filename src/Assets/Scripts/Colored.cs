/*
 * Maps a colour number to a fixed palette and tints the object's sprites at Start. Numbers 1 to 4
 * and 9 have palette entries; 0 and any other number give white. Blocks also call MyColor to tint
 * floor tiles.
 */
using UnityEngine;

public class Colored : MonoBehaviour 
{
	public int colorNumber = 0;

	private void Start ()
	{
		Color colorRGB = MyColor();
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if (renderer != null)
		{
			renderer.color = colorRGB;
		}
		// GetComponentsInChildren also returns this object's own renderer, so that renderer is set
		// again here.
		foreach (var sr in GetComponentsInChildren<SpriteRenderer>())
		{
			sr.color = colorRGB;
		}
	}

	public Color MyColor()
	{
		switch (colorNumber)
		{
		case 0 :
			return Color.white;
		case 1 :
			return Color1();
		case 2 :
			return Color2();
		case 3 :
			return Color3();
		case 4 :
			return Color4();
		case 9 :
			return Color9();
		}
		return Color.white;
	}

	public static Color Color1()
	{
		return Red();
	}

	public static Color Color2()
	{
		return Yellow();
	}

	public static Color Color3()
	{
		return Blue();
	}

	public static Color Color4()
	{
		return Green();
	}

	public static Color Color9()
	{
		return Gray();
	}

	public static Color Red()
	{
		return new Color(230.0f/255.0f, 42.0f/255.0f, 40.0f/255.0f);
	}

	public static Color Yellow()
	{
		return new Color(252.0f/255.0f, 207.0f/255.0f, 2.0f/255.0f);
	}

	public static Color Blue()
	{
		return new Color(35.0f/255.0f, 172.0f/255.0f, 224.0f/255.0f);
	}

	public static Color Green()
	{
		return new Color(155.0f/255.0f, 213.0f/255.0f, 40.0f/255.0f);
	}

	public static Color Gray()
	{
		return new Color(204.0f/255.0f, 204.0f/255.0f, 204.0f/255.0f);
	}
}
