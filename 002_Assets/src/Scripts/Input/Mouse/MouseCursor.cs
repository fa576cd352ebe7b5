using UnityEngine;

/// <summary> A cursor to be used with the MouseController class </summary>
public class MouseCursor : MonoBehaviour 
{
	/// <summary> The image to use for the cursor </summary>
	public Texture2D cursor;

	/// <summary> The centre of the image, with lower left of the image being (0, 0) </summary>
	public Vector2 offset = Vector2.zero;

	protected CursorInfo _cursorInfo = new CursorInfo();

	/// <summary> Info to be passed to MouseController.cursor </summary>
	public CursorInfo info 
	{
		get 
		{
			_cursorInfo.icon = cursor;
			_cursorInfo.offset = offset; 
			return _cursorInfo;
		}
	}
}

/// <summary> Information for the cursor to be used with the MouseController class </summary>
[System.Serializable]
public class CursorInfo
{
	/// <summary> The image to use for the cursor </summary>
	public Texture2D icon;

	public CursorInfo() : this(null, Vector2.zero){}

	/// <summary> The centre of the image, with lower left of the image being (0, 0) </summary>
	public Vector2 offset = Vector2.zero;

	/// <summary> Creates a new instance of CursorInfo </summary>
	/// <param name="icon"> The image to use for the cursor </param>
	/// <param name="offset"> The centre of the image, with lower left of the image being (0, 0) </param>
	public CursorInfo(Texture2D icon, Vector2 offset)
	{
		this.icon = icon;
		this.offset = offset;
	}

	public override string ToString ()
	{
		return string.Format ("Icon: {0}, Offset: {1}", icon != null ? icon.name : "None", offset);
	}
}
