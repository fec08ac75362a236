// Stand-in for NGUI: a text label. Nothing is drawn; the printed size is measured with a plain
// font model (half the font size a character, a full one for wide characters, one font size a line).
using UnityEngine;

public class UILabel : UIWidget
{
	public int fontSize = 20;
	public Color effectColor = Color.black;
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public Vector2 printedSize
	{
		get
		{
			if (mText.Length == 0) return Vector2.zero;
			string[] lines = mText.Split('\n');
			float w = 0f;
			foreach (string line in lines)
			{
				float lw = 0f;
				foreach (char c in line) lw += c >= 0x1100 ? fontSize : fontSize * 0.5f;
				w = Mathf.Max(w, lw);
			}
			return new Vector2(w, lines.Length * fontSize);
		}
	}

	public override void MakePixelPerfect()
	{
		Vector2 size = printedSize;
		width = Mathf.RoundToInt(size.x);
		height = Mathf.RoundToInt(size.y);
	}
}
