/// <summary>
/// Four aspect modes, numbered zero to three in the order declared.
/// </summary>
public enum AspectMode {
	FREE,
	NORMAL,
	WIDE,
	THREE_TWO
}
