/*
 * Three change kinds in SharpConnect, valued DOWN 0, UP 1, NONE 2.
 */
namespace SharpConnect
{
	public enum ValueChangeType
	{
		DOWN, UP, NONE
	}
}
