/*
 * Submits an error report to a Scout page as a GET request. Its query string carries the
 * description, optional extra text, and fixed user, project and area values. Nothing is sent while
 * running in the editor.
 */
using UnityEngine;
using System.Net;
using System.Text.RegularExpressions;

public static class AutoReport {
	/// <summary> The Scout page bugs are submitted to </summary>
	public static string url = "http://203.0.113.10/fogbugz/scoutSubmit.asp";

	public static void SubmitBug(string errorDescription) {
		SubmitBug(errorDescription, string.Empty);
	}
	
	public static void SubmitBug(string errorDescription, string extraInfo) {
		if(!Application.isEditor) {
			WebClient client = new WebClient();
			client.QueryString.Add("Description", errorDescription);
			if(extraInfo != string.Empty)
				client.QueryString.Add("Extra", extraInfo);
			client.QueryString.Add("ScoutUserName", "Scout");
			client.QueryString.Add("ScoutProject", "AutoReports");
			client.QueryString.Add("ScoutArea", "Misc");
			client.QueryString.Add("ForceNewBug", "0");

			// DownloadData blocks the calling thread until the server answers, and throws on
			// network failure.
			byte[] result = client.DownloadData(url);
		}
	}

	/// <summary>
	/// Returns the text inside a Success tag, else inside an Error tag, else a fixed message; tag
	/// matching ignores case.
	/// </summary>
	private static string ParseResult(string result) {
		Match match = Regex.Match(result, "<Success>(?<message>.*)</Success>", RegexOptions.IgnoreCase);
		if(match.Success) return match.Groups["message"].Value;
		// Error
		match = Regex.Match(result, "<Error>(?<message>.*)</Error>", RegexOptions.IgnoreCase);
		if(match.Success) return match.Groups["message"].Value;
		// Unknown
		return "Unknown page format";
	}
}
