/*
 * Applies a TextInfoClass's content, size, color, style and alignment to a single Text.
 */
using UnityEngine;
using UnityEngine.UI;
public class Text2DClone_Ctrl : HelloComponentCtrl
{
	string _Path;
	Text _Text;
	public override void Init()
	{
		base.Init();
		_Text = _View["/Text2DClone"].GetComponent<Text>();
	}

	public void SetInfo(TextInfoClass text)
	{
		_Text.text = text._Content;
		// The size is scaled by 750/1080 and truncated, for example 36 becomes 25.
		_Text.fontSize = (int)((text._FontSize * 750) / 1080f);
		_Text.color = ColorParse(text._FontColor);
		_Text.fontStyle = (FontStyle)text._FontStyle;
		// Only 260, 258 and 257 map to an alignment, and any other value leaves it unchanged.
		if (text._Alignment == 260)
		{
			_Text.alignment = TextAnchor.UpperRight;
		}
		else if (text._Alignment == 258)
		{
			_Text.alignment = TextAnchor.UpperCenter;
		}
		else if (text._Alignment == 257)
		{
			_Text.alignment = TextAnchor.UpperLeft;
		}
	}
	/// <summary>
	/// Strips parentheses and "RGBA", then parses four comma-separated floats, for example "RGBA(1,
	/// 0.5, 0, 1)". Fewer than four parts throws.
	/// </summary>
	public Color ColorParse(string color)
	{
		color = color.Replace("(", "").Replace(")", "").Replace("RGBA", "");
		string[] split = color.Split(',');
		return new Color(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2]), float.Parse(split[3]));
	}
}
