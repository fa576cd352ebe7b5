/// <summary>
/// The two kinds of fade, where FADE_IN is zero and FADE_OUT is one.
/// </summary>
public enum FadeType {
	FADE_IN,
	FADE_OUT
}
