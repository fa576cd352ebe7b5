/*
 * A GUI block that draws a word-wrapped text box, optionally outlined, plus an optional texture,
 * scaled around the screen centre on smaller screens. Passing Color.clear to the constructor keeps
 * the default colour, and the shorter constructors pass it for both colours.
 */
using UnityEngine;

public class FadingNotification : GUIController.GUIBlock
{
	protected Color outlineColor = Color.black;
	protected Color textColor = Color.white;
	
	protected bool drawWithOutline;
	protected string message = string.Empty;
	protected Rect position;
	
	protected Texture2D image;
	protected Rect imagePos;
	
	protected GUIStyle style;

	public FadingNotification(string message, bool drawWithOutline, Rect position) : this(message, drawWithOutline, position, Color.clear, Color.clear, null, null) {

	}

	public FadingNotification(string message, bool drawWithOutline, Rect position, Texture2D image, Rect? imagePosition) : this(message, drawWithOutline, position, Color.clear, Color.clear, image, imagePosition) {
		
	}

	public FadingNotification(string message, bool drawWithOutline, Rect position, Color outlineColor, Color textColor, Texture2D image, Rect? imagePos) {
		this.message = message;
		this.drawWithOutline = drawWithOutline;
		this.position = position;
		
		this.image = image;

		if (imagePos != null)
		{
			// Without an imagePosition, imagePos stays an all-zero rect, so DrawImage draws at
			// zero size.
			this.imagePos = new Rect(imagePos.Value);
		}
		
		if (outlineColor != Color.clear)
		{
			this.outlineColor = outlineColor;
		}

		if (textColor != Color.clear)
		{
			this.textColor = textColor;
		}
	}

	public override void Draw()
	{
		float scale = 1;

		// For example, 1280x720 is under 768 high and gets 0.65, 1920x1080 gets 0.8, and only
		// 2048x1536 and above draw at full size.
		if (Screen.width < 1024 || Screen.height < 768)
			scale = 0.65f;
		else if (Screen.width < 2048 || Screen.height < 1536)
			scale = 0.8f;

		GUIUtility.ScaleAroundPivot(Vector2.one * scale, new Vector2(Screen.width/2f,Screen.height/2f));

		style = new GUIStyle(GUI.skin.box);
		style.wordWrap = true;

		if (this.message != string.Empty)
			DrawOutline(position, message);
		
		if (image != null)
			DrawImage();
	}

	protected void DrawOutline(Rect rect, string msg)		
	{
		if (drawWithOutline)
		{
			//and draw a black text behind it
			style.normal.textColor =  outlineColor; //draw our outline
			// Draws the text one pixel left, right, up and down in the outline colour, then
			// returns rect to its start so the final coloured box sits centred on these copies.
			rect.x--;
			GUI.Box(rect, msg, style);
			rect.x += 2;
			GUI.Box(rect, msg, style);
			rect.x--;
			rect.y--;
			GUI.Box(rect, msg, style);
			rect.y += 2;
			GUI.Box(rect, msg, style);
			rect.y--;
		}
		
		//and draw in color
		style.normal.textColor =  textColor;
		GUI.Box(rect, msg, style);
	}

	protected void DrawImage()
	{
		GUI.DrawTexture(this.imagePos, this.image);
	}
}
