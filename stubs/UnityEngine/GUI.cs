// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin, Event): nothing is drawn.
// Each OnGUI pass records the controls it draws (kind, text or image, screen rect); buttons answer the host's clicks
// (by text, image or style name, or by a position inside their rect) and text fields return the text the host typed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine {
	public enum EventType {
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
		Ignore = 11, Used = 12,
		mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, scrollWheel = 6, repaint = 7, layout = 8, ignore = 11, used = 12
	}
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
	public enum TextClipping { Overflow, Clip }

	public class Event {
		public EventType type;
		public int button;
		public KeyCode keyCode;
		public char character;
		public bool shift, control, alt, command;
		public Vector2 delta;
		internal Vector2 screenMouse;	// GUI space of the screen (y down)
		internal string clickName;		// set when the host clicked a control by its name
		public static Event current = new Event { type = EventType.Repaint };
		public Event() { }
		/// <summary>
		/// Copies only type, button, key code and mouse position (and the host's click name);
		/// character, modifier keys and delta are left at their defaults, whereas Unity's copy
		/// keeps every field.
		/// </summary>
		public Event(Event other) { type = other.type; button = other.button; keyCode = other.keyCode; screenMouse = other.screenMouse; clickName = other.clickName; }
		public Vector2 mousePosition { get { return GUI.ToLocal(screenMouse); } set { screenMouse = GUI.ToScreen(value); } }
		public void Use() { type = EventType.Used; }
	}

	public class GUIContent {
		public string text = string.Empty, tooltip = string.Empty;
		public Texture image;
		public static GUIContent none { get { return new GUIContent(); } }
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? string.Empty; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip ?? string.Empty; }
		public GUIContent(Texture image, string tooltip) : this(image) { this.tooltip = tooltip ?? string.Empty; }
		public GUIContent(string text, Texture image, string tooltip) : this(text, image) { this.tooltip = tooltip ?? string.Empty; }
		public GUIContent(GUIContent src) { text = src.text; tooltip = src.tooltip; image = src.image; }
	}

	[Serializable]
	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle {
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
		public RectOffset border = new RectOffset(), padding = new RectOffset(), margin = new RectOffset(), overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public ImagePosition imagePosition;
		public TextClipping clipping;
		public Vector2 contentOffset;
		public float fixedWidth, fixedHeight;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			if (other == null) return;
			name = other.name; normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
			onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
			border = Copy(other.border); padding = Copy(other.padding); margin = Copy(other.margin); overflow = Copy(other.overflow);
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
			richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; imagePosition = other.imagePosition;
			clipping = other.clipping; contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
		}
		static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }
		static RectOffset Copy(RectOffset o) { return new RectOffset(o.left, o.right, o.top, o.bottom); }
		public static GUIStyle none { get { return new GUIStyle(); } }
		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
		/// <summary>
		/// Text size is estimated from character count with a fixed width of 0.6 times the font
		/// size (13 when unset), not measured from the font as Unity does; for example, "Play" at
		/// size 20 measures 4 × 12 = 48 wide and 23 high before padding.
		/// </summary>
		float CharWidth { get { return (fontSize > 0 ? fontSize : 13) * 0.6f; } }
		float LineHeight { get { return (fontSize > 0 ? fontSize : 13) + 3; } }
		public Vector2 CalcSize(GUIContent content) {
			string[] lines = (content.text ?? string.Empty).Split('\n');
			float w = lines.Max(l => l.Length) * CharWidth, h = lines.Length * LineHeight;
			if (content.image != null) { w += content.image.width; h = Mathf.Max(h, content.image.height); }
			return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
		}
		public float CalcHeight(GUIContent content, float width) {
			if (fixedHeight > 0) return fixedHeight;
			int lines = 0;
			float room = Mathf.Max(width - padding.horizontal, CharWidth);
			foreach (string line in (content.text ?? string.Empty).Split('\n'))
				lines += wordWrap ? Mathf.Max(1, Mathf.CeilToInt(line.Length * CharWidth / room)) : 1;
			return lines * LineHeight + padding.vertical;
		}
		/// <summary>
		/// Records the rect and content instead of drawing, and the hover, active, on and focus
		/// flags are ignored.
		/// </summary>
		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { GUI.Record("Style", position, content, this); }
		public override string ToString() { return name; }
	}

	public sealed class GUISettings {
		public Color cursorColor = Color.white;
	}

	public class GUISkin : ScriptableObject {
		public Font font;
		public GUIStyle box = Named("box"), button = Named("button"), toggle = Named("toggle"), label = Named("label"), textField = Named("textfield"),
			textArea = Named("textarea"), window = Named("window"), horizontalSlider = Named("horizontalslider"), horizontalSliderThumb = Named("horizontalsliderthumb"),
			verticalSlider = Named("verticalslider"), verticalSliderThumb = Named("verticalsliderthumb"), horizontalScrollbar = Named("horizontalscrollbar"),
			horizontalScrollbarThumb = Named("horizontalscrollbarthumb"), verticalScrollbar = Named("verticalscrollbar"),
			verticalScrollbarThumb = Named("verticalscrollbarthumb"), scrollView = Named("scrollview");
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISettings settings = new GUISettings();
		static GUIStyle Named(string n) { return new GUIStyle { name = n }; }
		public GUIStyle GetStyle(string styleName) {
			foreach (GUIStyle s in new[] { box, button, toggle, label, textField, textArea, window, scrollView }.Concat(customStyles))
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			// A name that matches none of the listed styles gives a new empty style of that name
			// instead of the error Unity reports; slider and scrollbar styles are not searched
			// here.
			return new GUIStyle { name = styleName };
		}
	}

	public sealed class GUILayoutOption {
		internal string kind;
		internal float value;
	}

	public static class GUIUtility {
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot) {
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * Matrix4x4.Scale(new Vector3(scale.x, scale.y, 1))
				* Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
		public static void RotateAroundPivot(float angle, Vector2 pivot) {
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one)
				* Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	/// <summary>One control drawn on the last frame: what the host prints as the screen and clicks by name.</summary>
	public sealed class GuiControl {
		public string kind, text, image, style, owner;
		public Rect rect;		// screen, y down
		public bool enabled, hasRect;
		public float alpha;
		public bool Named(string n) {
			return n.Length > 0 && (n == text || n == image || n == style || (text != null && text.Trim() == n.Trim()));
		}
		public override string ToString() {
			string s = "[" + kind + "]";
			if (!string.IsNullOrEmpty(text)) s += " \"" + text.Replace("\n", "\\n") + "\"";
			if (!string.IsNullOrEmpty(image)) s += " image=" + image;
			if (!string.IsNullOrEmpty(style) && (kind == "Button" || string.IsNullOrEmpty(text) && string.IsNullOrEmpty(image))) s += " style=" + style;
			if (hasRect) s += string.Format("  at {0:0} {1:0}", rect.center.x, Screen.height - rect.center.y);
			if (!enabled) s += "  (disabled)";
			if (alpha < 0.01f) s += "  (invisible)";
			return s;
		}
	}

	public class GUI {
		static GUISkin defaultSkin, currentSkin;
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true, changed;
		public static int depth;
		public static string tooltip = string.Empty;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static GUISkin skin {
			get { return currentSkin ?? (currentSkin = DefaultSkin); }
			set { currentSkin = value ?? DefaultSkin; }
		}
		static GUISkin DefaultSkin { get { return defaultSkin ?? (defaultSkin = ScriptableObject.CreateInstance<GUISkin>()); } }

		// --------------------------------------------------------- recording, groups and the host's clicks
		class Group { public Vector2 offset; public Layout layout; }
		static readonly List<Group> groups = new List<Group>();
		static readonly Dictionary<Behaviour, int> depths = new Dictionary<Behaviour, int>();
		static List<GuiControl> recording = new List<GuiControl>();
		static string owner;
		/// <summary>The controls drawn on the last frame, back to front.</summary>
		public static List<GuiControl> Controls { get; private set; } = new List<GuiControl>();
		public static string PendingClick, PendingText;
		public static bool ClickTaken;
		static readonly List<Event> hostEvents = new List<Event>();

		internal static void Reset() {
			groups.Clear(); depths.Clear(); recording.Clear(); Controls = new List<GuiControl>(); hostEvents.Clear();
			PendingClick = PendingText = null; ClickTaken = false; currentSkin = null;
		}
		internal static void QueueEvent(Event e) { hostEvents.Add(e); }

		static Vector2 Offset { get { return groups.Count == 0 ? Vector2.zero : groups[groups.Count - 1].offset; } }
		internal static Vector2 ToScreen(Vector2 local) { return matrix.MultiplyPoint(local + Offset); }
		internal static Vector2 ToLocal(Vector2 screen) { return (Vector2)matrix.inverse.MultiplyPoint(screen) - Offset; }
		static Rect ScreenRect(Rect r) {
			Vector2 a = ToScreen(new Vector2(r.x, r.y)), b = ToScreen(new Vector2(r.xMax, r.yMax));
			return Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		}

		internal static GuiControl Record(string kind, Rect r, GUIContent c, GUIStyle style) { return Record(kind, r, c, style, true); }
		internal static GuiControl Record(string kind, Rect r, GUIContent c, GUIStyle style, bool hasRect) {
			Rect sr = ScreenRect(r);
			if (hasRect && c != null && !string.IsNullOrEmpty(c.tooltip) && sr.Contains(Event.current.screenMouse)) tooltip = c.tooltip;
			if (Event.current.type != EventType.Repaint) return null;
			Texture img = c != null && c.image != null ? c.image : style != null && style.normal.background != null ? style.normal.background : null;
			GuiControl g = new GuiControl {
				kind = kind, text = c == null ? null : c.text, image = img == null ? null : img.name, style = style == null ? null : style.name,
				rect = sr, hasRect = hasRect, enabled = enabled, alpha = color.a, owner = owner
			};
			recording.Add(g);
			return g;
		}

		// Whether the current event clicks this control: by its name (the host's click) or by position.
		static bool Hit(Rect r, GUIContent c, GUIStyle style, bool hasRect) {
			Event e = Event.current;
			if (e.clickName != null) {
				Texture img = c.image != null ? c.image : style != null ? style.normal.background : null;
				return new GuiControl { text = c.text, image = img == null ? null : img.name, style = style == null ? null : style.name }.Named(e.clickName);
			}
			return hasRect && ScreenRect(r).Contains(e.screenMouse);
		}

		internal static bool Clicked(Rect r, GUIContent c, GUIStyle style, bool hasRect) {
			Event e = Event.current;
			if (!enabled) return false;
			if (e.type == EventType.MouseDown && Hit(r, c, style, hasRect)) { e.Use(); return false; }
			// Any mouse-up inside the rect or naming the control counts as a click, even if the
			// press began elsewhere; Unity fires only when the same control also took the
			// mouse-down.
			if (e.type == EventType.MouseUp && Hit(r, c, style, hasRect)) {
				e.Use();
				if (e.clickName != null) ClickTaken = true;
				changed = true;
				return true;
			}
			return false;
		}

		internal static string Typed(string text, int maxLength) {
			// Text comes only from the host: the first enabled field drawn while text is pending
			// takes all of it, replacing its value, where Unity edits the focused field key by
			// key.
			if (PendingText == null || !enabled) return text ?? string.Empty;
			string t = PendingText;
			PendingText = null;
			changed = true;
			return maxLength > 0 && t.Length > maxLength ? t.Substring(0, maxLength) : t;
		}

		/// <summary>The OnGUI passes of one frame: one per input event, top first, then the repaint pass that is recorded.</summary>
		internal static void RunPasses(List<Behaviour> behaviours) {
			List<Event> events = hostEvents.ToList();
			hostEvents.Clear();
			if (PendingClick != null) {
				GuiControl target = Controls.LastOrDefault(g => g.Named(PendingClick) && g.enabled && (g.kind == "Button" || g.kind == "Toggle"))
					?? Controls.LastOrDefault(g => g.Named(PendingClick));
				if (target != null) {
					Vector2 at = target.hasRect ? target.rect.center : Input.GuiMouse;
					if (target.hasRect) Input.mousePositionValue = new Vector3(at.x, UnityEngine.Screen.height - at.y, 0);
					bool button = target.kind == "Button" || target.kind == "Toggle";
					events.Add(new Event { type = EventType.MouseDown, screenMouse = at, clickName = button ? PendingClick : null });
					events.Add(new Event { type = EventType.MouseUp, screenMouse = at, clickName = button ? PendingClick : null });
					if (!button) ClickTaken = true;
				}
			}
			List<Behaviour> top = behaviours.OrderBy(b => Depth(b)).ToList();
			foreach (Event e in events) {
				Event.current = e;
				foreach (Behaviour b in top) Pass(b);
			}
			if (ClickTaken) PendingClick = null;
			recording = new List<GuiControl>();
			Event.current = new Event { type = EventType.Repaint, screenMouse = Input.GuiMouse };
			foreach (Behaviour b in top.AsEnumerable().Reverse()) Pass(b);
			Controls = recording;
		}

		static int Depth(Behaviour b) { int d; return depths.TryGetValue(b, out d) ? d : 0; }

		static void Pass(Behaviour b) {
			if (b.destroyed || !b.isActiveAndEnabled) return;
			groups.Clear();
			groups.Add(new Group { layout = new Layout(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), false) });
			skin = null; color = backgroundColor = contentColor = Color.white; enabled = true; matrix = Matrix4x4.identity; tooltip = string.Empty;
			depth = Depth(b);
			owner = b.GetType().Name;
			Engine.Send(b, "OnGUI");
			depths[b] = depth;
		}

		internal static Layout CurrentLayout { get { return groups[groups.Count - 1].layout; } }
		internal static void PushGroup(Rect r, Vector2 scroll, Layout layout) {
			groups.Add(new Group { offset = Offset + new Vector2(r.x, r.y) - scroll, layout = layout ?? new Layout(new Rect(0, 0, r.width, r.height), false) });
		}
		internal static void PopGroup() { if (groups.Count > 1) groups.RemoveAt(groups.Count - 1); }

		// --------------------------------------------------------- controls
		static GUIContent C(string t) { return new GUIContent(t); }
		static GUIContent C(Texture t) { return new GUIContent(t); }

		public static void Label(Rect r, string text) { Label(r, C(text), skin.label); }
		public static void Label(Rect r, Texture image) { Label(r, C(image), skin.label); }
		public static void Label(Rect r, GUIContent c) { Label(r, c, skin.label); }
		public static void Label(Rect r, string text, GUIStyle style) { Label(r, C(text), style); }
		public static void Label(Rect r, Texture image, GUIStyle style) { Label(r, C(image), style); }
		public static void Label(Rect r, GUIContent c, GUIStyle style) { Record("Label", r, c, style); }

		public static void Box(Rect r, string text) { Box(r, C(text), skin.box); }
		public static void Box(Rect r, Texture image) { Box(r, C(image), skin.box); }
		public static void Box(Rect r, GUIContent c) { Box(r, c, skin.box); }
		public static void Box(Rect r, string text, GUIStyle style) { Box(r, C(text), style); }
		public static void Box(Rect r, Texture image, GUIStyle style) { Box(r, C(image), style); }
		public static void Box(Rect r, GUIContent c, GUIStyle style) { Record("Box", r, c, style); }

		public static bool Button(Rect r, string text) { return Button(r, C(text), skin.button); }
		public static bool Button(Rect r, Texture image) { return Button(r, C(image), skin.button); }
		public static bool Button(Rect r, GUIContent c) { return Button(r, c, skin.button); }
		public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, C(text), style); }
		public static bool Button(Rect r, Texture image, GUIStyle style) { return Button(r, C(image), style); }
		public static bool Button(Rect r, GUIContent c, GUIStyle style) {
			Record("Button", r, c, style);
			return Clicked(r, c, style, true);
		}

		public static bool Toggle(Rect r, bool value, string text) { return Toggle(r, value, C(text), skin.toggle); }
		public static bool Toggle(Rect r, bool value, string text, GUIStyle style) { return Toggle(r, value, C(text), style); }
		public static bool Toggle(Rect r, bool value, GUIContent c, GUIStyle style) {
			GuiControl g = Record("Toggle", r, c, style);
			if (g != null && value) g.text = "[x] " + g.text;
			return Clicked(r, c, style, true) ? !value : value;
		}

		public static void DrawTexture(Rect r, Texture image) { DrawTexture(r, image, ScaleMode.StretchToFill, true, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { DrawTexture(r, image, mode, true, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend) { DrawTexture(r, image, mode, alphaBlend, 0); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend, float aspect) {
			if (image != null) Record("Texture", r, C(image), null);
		}

		public static string TextField(Rect r, string text) { return TextField(r, text, -1, skin.textField); }
		public static string TextField(Rect r, string text, int maxLength) { return TextField(r, text, maxLength, skin.textField); }
		public static string TextField(Rect r, string text, GUIStyle style) { return TextField(r, text, -1, style); }
		public static string TextField(Rect r, string text, int maxLength, GUIStyle style) {
			text = Typed(text, maxLength);
			Record("TextField", r, C(text), style);
			return text;
		}
		public static string PasswordField(Rect r, string text, char mask) { return PasswordField(r, text, mask, -1, skin.textField); }
		public static string PasswordField(Rect r, string text, char mask, int maxLength, GUIStyle style) {
			text = Typed(text, maxLength);
			Record("PasswordField", r, C(new string(mask, text.Length)), style);
			return text;
		}
		public static string TextArea(Rect r, string text) { return TextArea(r, text, -1, skin.textArea); }
		public static string TextArea(Rect r, string text, int maxLength) { return TextArea(r, text, maxLength, skin.textArea); }
		public static string TextArea(Rect r, string text, GUIStyle style) { return TextArea(r, text, -1, style); }
		public static string TextArea(Rect r, string text, int maxLength, GUIStyle style) {
			text = Typed(text, maxLength);
			Record("TextArea", r, C(text), style);
			return text;
		}

		public static float HorizontalSlider(Rect r, float value, float left, float right) { return HorizontalSlider(r, value, left, right, skin.horizontalSlider, skin.horizontalSliderThumb); }
		public static float HorizontalSlider(Rect r, float value, float left, float right, GUIStyle slider, GUIStyle thumb) {
			Record("Slider", r, C(value.ToString("0.##")), slider);
			Event e = Event.current;
			// A press or release inside the rect jumps the value to that spot, with no dragging of
			// the thumb as in Unity; for example, a click 30 px into a 100 px slider from 0 to 10
			// gives 3.
			if (enabled && e.clickName == null && (e.type == EventType.MouseDown || e.type == EventType.MouseUp) && ScreenRect(r).Contains(e.screenMouse)) {
				Vector2 local = ToLocal(e.screenMouse);
				value = Mathf.Lerp(left, right, (local.x - r.x) / Mathf.Max(r.width, 1));
				changed = true;
				e.Use();
			}
			return value;
		}

		public static void BeginGroup(Rect r) { BeginGroup(r, GUIContent.none, GUIStyle.none); }
		public static void BeginGroup(Rect r, string text) { BeginGroup(r, C(text), GUIStyle.none); }
		public static void BeginGroup(Rect r, Texture image) { BeginGroup(r, C(image), GUIStyle.none); }
		public static void BeginGroup(Rect r, GUIStyle style) { BeginGroup(r, GUIContent.none, style); }
		public static void BeginGroup(Rect r, string text, GUIStyle style) { BeginGroup(r, C(text), style); }
		public static void BeginGroup(Rect r, Texture image, GUIStyle style) { BeginGroup(r, C(image), style); }
		public static void BeginGroup(Rect r, GUIContent c, GUIStyle style) {
			if (!string.IsNullOrEmpty(c.text) || c.image != null) Record("Group", r, c, style);
			PushGroup(r, Vector2.zero, null);
		}
		public static void EndGroup() { PopGroup(); }

		public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view) { return BeginScrollView(r, scroll, view, false, false); }
		/// <summary>
		/// Only offsets the contents by the scroll position: no scrollbars are drawn, nothing is
		/// clipped and the scroll value comes back unchanged, while Unity updates it from wheel and
		/// drag input.
		/// </summary>
		public static Vector2 BeginScrollView(Rect r, Vector2 scroll, Rect view, bool alwaysHorizontal, bool alwaysVertical) {
			PushGroup(r, scroll - new Vector2(view.x, view.y), new Layout(new Rect(0, 0, view.width, view.height), false));
			return scroll;
		}
		public static void EndScrollView() { PopGroup(); }
		public static void EndScrollView(bool handleScrollWheel) { PopGroup(); }

		public delegate void WindowFunction(int id);
		/// <summary>
		/// Sized and run as a layout window, so it grows to fit its contents, while Unity's
		/// GUI.Window keeps the given rect; there is also no dragging or focus order, and
		/// FocusWindow and BringWindowToFront do nothing.
		/// </summary>
		public static Rect Window(int id, Rect r, WindowFunction func, string title) { return GUILayout.Window(id, r, func, title); }
		public static void FocusWindow(int id) { }
		public static void BringWindowToFront(int id) { }
	}

	// A plain layout: controls stack in rows or columns at their natural size, which is all the game's layouts need.
	class Layout {
		internal Rect area;
		internal bool horizontal;
		internal float x, y, w, h;
		internal Layout(Rect area, bool horizontal) { this.area = area; this.horizontal = horizontal; x = area.x; y = area.y; }
		/// <summary>
		/// Spacing is a fixed 4 px and a control with no width fills the rest of a column or takes
		/// 80 px in a row, unlike Unity, which spaces and sizes layout controls from the style's
		/// margins and stretch settings.
		/// </summary>
		internal Rect Place(float width, float height) {
			if (width < 0) width = horizontal ? 80 : Mathf.Max(area.width - (x - area.x), 10);
			Rect r = new Rect(x, y, width, height);
			if (horizontal) { x += width + 4; h = Mathf.Max(h, height); w = x - area.x; }
			else { y += height + 4; w = Mathf.Max(w, width); h = y - area.y; }
			return r;
		}
		internal void Space(float px) { if (horizontal) { x += px; w = x - area.x; } else { y += px; h = y - area.y; } }
	}

	public class GUILayout {
		static readonly Stack<Layout> stack = new Stack<Layout>();

		static float Option(GUILayoutOption[] options, string kind, float fallback) {
			foreach (GUILayoutOption o in options) if (o.kind == kind) return o.value;
			return fallback;
		}
		static Rect Next(GUIContent c, GUIStyle style, GUILayoutOption[] options) {
			Vector2 natural = (style ?? GUI.skin.label).CalcSize(c);
			float width = Option(options, "width", style != null && !style.stretchWidth ? natural.x : -1);
			if (width < 0 && GUI.CurrentLayout.horizontal) width = natural.x;
			return GUI.CurrentLayout.Place(width, Option(options, "height", Mathf.Max(natural.y, 20)));
		}

		public static GUILayoutOption Width(float w) { return new GUILayoutOption { kind = "width", value = w }; }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption { kind = "height", value = h }; }

		public static void Label(string text, params GUILayoutOption[] o) { Label(new GUIContent(text), GUI.skin.label, o); }
		public static void Label(Texture image, params GUILayoutOption[] o) { Label(new GUIContent(image), GUI.skin.label, o); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { Label(new GUIContent(text), style, o); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] o) { Label(new GUIContent(image), style, o); }
		public static void Label(GUIContent c, params GUILayoutOption[] o) { Label(c, GUI.skin.label, o); }
		public static void Label(GUIContent c, GUIStyle style, params GUILayoutOption[] o) { GUI.Label(Next(c, style, o), c, style); }

		public static void Box(string text, params GUILayoutOption[] o) { Box(new GUIContent(text), GUI.skin.box, o); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] o) { Box(new GUIContent(text), style, o); }
		public static void Box(GUIContent c, GUIStyle style, params GUILayoutOption[] o) { GUI.Box(Next(c, style, o), c, style); }

		public static bool Button(string text, params GUILayoutOption[] o) { return Button(new GUIContent(text), GUI.skin.button, o); }
		public static bool Button(Texture image, params GUILayoutOption[] o) { return Button(new GUIContent(image), GUI.skin.button, o); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) { return Button(new GUIContent(text), style, o); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] o) { return Button(new GUIContent(image), style, o); }
		public static bool Button(GUIContent c, params GUILayoutOption[] o) { return Button(c, GUI.skin.button, o); }
		public static bool Button(GUIContent c, GUIStyle style, params GUILayoutOption[] o) { return GUI.Button(Next(c, style, o), c, style); }

		public static string TextField(string text, params GUILayoutOption[] o) { return TextField(text, -1, GUI.skin.textField, o); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] o) { return TextField(text, maxLength, GUI.skin.textField, o); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] o) { return TextField(text, -1, style, o); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] o) {
			return GUI.TextField(Next(new GUIContent(text), style, o), text, maxLength, style);
		}
		public static string PasswordField(string text, char mask, params GUILayoutOption[] o) { return PasswordField(text, mask, -1, GUI.skin.textField, o); }
		public static string PasswordField(string text, char mask, int maxLength, params GUILayoutOption[] o) { return PasswordField(text, mask, maxLength, GUI.skin.textField, o); }
		public static string PasswordField(string text, char mask, GUIStyle style, params GUILayoutOption[] o) { return PasswordField(text, mask, -1, style, o); }
		public static string PasswordField(string text, char mask, int maxLength, GUIStyle style, params GUILayoutOption[] o) {
			return GUI.PasswordField(Next(new GUIContent(text), style, o), text, mask, maxLength, style);
		}
		public static string TextArea(string text, params GUILayoutOption[] o) { return TextArea(text, GUI.skin.textArea, o); }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.TextArea(Next(new GUIContent(text), style, o), text, -1, style); }

		public static void Space(float px) { GUI.CurrentLayout.Space(px); }
		/// <summary>
		/// Takes no room, unlike Unity, where it absorbs the free space so its neighbours are
		/// pushed apart.
		/// </summary>
		public static void FlexibleSpace() { }

		static void Begin(bool horizontal, GUILayoutOption[] o) {
			Layout parent = GUI.CurrentLayout;
			float width = Option(o, "width", -1), height = Option(o, "height", -1);
			Rect area = new Rect(parent.x, parent.y, width >= 0 ? width : parent.area.width - (parent.x - parent.area.x), height >= 0 ? height : 0);
			stack.Push(parent);
			GUI.PushGroup(new Rect(0, 0, 0, 0), Vector2.zero, new Layout(area, horizontal));
		}
		static void End() {
			Layout inner = GUI.CurrentLayout;
			GUI.PopGroup();
			if (stack.Count > 0) stack.Pop();
			GUI.CurrentLayout.Place(inner.w, inner.h);
		}
		public static void BeginHorizontal(params GUILayoutOption[] o) { Begin(true, o); }
		/// <summary>
		/// The style is ignored here, where Unity draws it as the group's background.
		/// </summary>
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] o) { Begin(true, o); }
		public static void EndHorizontal() { End(); }
		public static void BeginVertical(params GUILayoutOption[] o) { Begin(false, o); }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] o) { Begin(false, o); }
		public static void EndVertical() { End(); }

		public static void BeginArea(Rect r) { BeginArea(r, GUIContent.none, GUIStyle.none); }
		public static void BeginArea(Rect r, GUIStyle style) { BeginArea(r, GUIContent.none, style); }
		public static void BeginArea(Rect r, string text) { BeginArea(r, new GUIContent(text), GUIStyle.none); }
		public static void BeginArea(Rect r, string text, GUIStyle style) { BeginArea(r, new GUIContent(text), style); }
		public static void BeginArea(Rect r, Texture image) { BeginArea(r, new GUIContent(image), GUIStyle.none); }
		public static void BeginArea(Rect r, GUIContent c, GUIStyle style) { GUI.BeginGroup(r, c, style); }
		public static void EndArea() { GUI.EndGroup(); }

		public static Vector2 BeginScrollView(Vector2 scroll, params GUILayoutOption[] o) {
			// A plain vertical group with no scrolling or clipping; the scroll position comes back
			// as given.
			Begin(false, o);
			return scroll;
		}
		public static Vector2 BeginScrollView(Vector2 scroll, GUIStyle style, params GUILayoutOption[] o) { return BeginScrollView(scroll, o); }
		public static void EndScrollView() { End(); }

		public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, params GUILayoutOption[] o) { return Window(id, r, func, new GUIContent(title), GUI.skin.window, o); }
		public static Rect Window(int id, Rect r, GUI.WindowFunction func, string title, GUIStyle style, params GUILayoutOption[] o) { return Window(id, r, func, new GUIContent(title), style, o); }
		public static Rect Window(int id, Rect r, GUI.WindowFunction func, GUIContent title, GUIStyle style, params GUILayoutOption[] o) {
			GUI.Record("Window", r, title, style, r.width > 0);
			Layout inner = new Layout(new Rect(8, 20, r.width > 0 ? r.width - 16 : 300, 0), false);
			GUI.PushGroup(r, Vector2.zero, inner);
			func(id);
			GUI.PopGroup();
			return new Rect(r.x, r.y, Mathf.Max(r.width, inner.w + 16), Mathf.Max(r.height, inner.h + 28));
		}
	}
}
