/*
 * Tests a named variable from InfoController against a stored threshold using the chosen
 * comparison. The implicit bool conversion runs that test, so an instance can stand directly in an
 * if.
 */
using UnityEngine;

[System.Serializable]
public class VariableCondition : System.Object
{
	public VARIABLE_CONDITION condition;
	public string             variable = string.Empty;
	public float              value;

	// ----
	public bool Evaluate()
	{
		bool isSet  = InfoController.get.IsVariableSet(variable);
		// Both lookups run before the switch, even for NONE and IF, which only need isSet.
		float fVal  = InfoController.get.GetVariable<float>(variable);

		switch(condition)
		{
		case VARIABLE_CONDITION.NONE:
			return true;

		case VARIABLE_CONDITION.IF:
			return isSet;

		case VARIABLE_CONDITION.IF_NOT:
			return !isSet;

		case VARIABLE_CONDITION.GREATER_THEN:
			return fVal > value;
			
		case VARIABLE_CONDITION.GREATER_THEN_EQUAL:
			// Approximately accepts values that differ only by float rounding, which a plain >=
			// could reject.
			return fVal > value || Mathf.Approximately(fVal, value);

		case VARIABLE_CONDITION.LESS_THEN:
			return fVal < value;

		case VARIABLE_CONDITION.LESS_THEN_EQUAL:
			return fVal <= value || Mathf.Approximately(fVal, value);

		case VARIABLE_CONDITION.EQUAL:
			return Mathf.Approximately(fVal, value);

		// An unknown condition logs a warning and passes rather than blocking.
		default:
			Debug.LogWarning(string.Format("Condition {0} not defined", condition));
			return true;
		}
	}

	// ----
	public static implicit operator bool(VariableCondition condition) {
		return condition.Evaluate();
	}
}
