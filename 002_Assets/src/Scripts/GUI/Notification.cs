/*
 * Builds a window from GUIController.BaseWindow. The constructor keeps the text and options, and
 * DoWindow lays out the 400-pixel-wide message above a single row of buttons.
 */
using UnityEngine;

/// <summary>
/// A window with a message and a row of buttons. Each button closes the window and runs its callback.
/// </summary>
public class Notification : GUIController.BaseWindow
{
	public class Option
	{
		public string text;
		public Callback callback;

		public Option(string text, Callback callback)
		{
			this.text = text;
			this.callback = callback;
		}
	}

	public static Option OKButton(string text)
	{
		return new Option(text, null);
	}

	public static Option OKButton(string text, Callback callback)
	{
		return new Option(text, callback);
	}

	public static Option OKButton(string text, IntCallback callback, int value)
	{
		// The lambda captures value, so the IntCallback gets this number when the button is
		// clicked.
		return new Option(text, () => callback(value));
	}

	protected string message;
	protected Option[] options;

	public Notification(string message, string title, params Option[] options) : base(title)
	{
		this.message = message;
		// If no options are passed, one localized "ok" button with a null callback is shown, and
		// it only closes the window.
		this.options = options.Length > 0 ? options : new Option[] { OKButton(Local.STR["ok"]) };
	}

	protected override void DoWindow(int windowID)
	{
		GUILayout.Label(message, GUILayout.Width(400));
		GUILayout.BeginHorizontal();
		foreach (Option option in options)
		{
			if (GUILayout.Button(option.text))
			{
				GUIController.get.CloseWindow(this);
				if (option.callback != null)
				{
					option.callback();
				}
			}
		}
		GUILayout.EndHorizontal();
	}
}
