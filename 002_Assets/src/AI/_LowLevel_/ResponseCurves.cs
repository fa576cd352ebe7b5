/*
 * Holds five curve references on an asset loaded once from Resources and cached in a static field.
 * The indexer maps a CurveID to its curve: NONE gives null, and any unmatched id logs a warning
 * and gives null.
 */
using UnityEngine;

public class ResponseCurves : MonoBehaviour
{
	static ResponseCurves instance;

	public ResponseCurve easeIn;
	public ResponseCurve easeOut;
	public ResponseCurve easeInOut;
	public ResponseCurve oscillateOut;
	public ResponseCurve gritty;

	public static ResponseCurves get
	{
		get
		{
			// The asset is loaded only on first access, and a null result from the load leaves the
			// cache empty.
			if(instance == null)
				instance = Resources.Load("Standard/EditMode/ResponseCurves", typeof(ResponseCurves)) as ResponseCurves;

			return instance;
		}
	}

	public ResponseCurve this[CurveID id]
	{
		get
		{
			switch(id)
			{
			case CurveID.NONE:
				return null;
				
			case CurveID.EASE_IN:
				return easeIn;

			case CurveID.EASE_OUT:
				return easeOut;

			case CurveID.EASE_IN_OUT:
				return easeInOut;

			case CurveID.OSCILLATE_OUT:
				return oscillateOut;

			case CurveID.GRITTY:
				return gritty;				

			default:
				Debug.LogWarning(string.Format("No curve found for ID {0}", id));
				return null;
				
			}
		}
	}

}
