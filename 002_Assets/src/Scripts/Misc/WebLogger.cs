using UnityEngine;
using System;
using System.IO; 
using System.Collections;
using System.Collections.Generic;

/// <summary> Used for logging data to a database on a webserver </summary>
public class WebLogger : MonoBehaviour 
{
	private static Dictionary<string, int> bn;
	
	/// <summary> The PHP file for the webserver to run </summary>
	public string url = "http://www.stats.example/utils/store.php";
	
	#region Singleton

	private static WebLogger instance = null;
	public static WebLogger get
	{
		get
		{
			if (instance == null)
			{
				instance = Instantiate(Resources.Load("Standard/Instantiated/WebLogger", typeof(WebLogger))) as WebLogger;
				instance.Init();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}
	
	private void Init()
	{
	}

	#endregion

	/// <summary> Calls Log(name, data, false) </summary>
	/// <param name="name"> A name for the group of data to be stored, e.g. a minigame name </param>
	/// <param name="data"> The data </param>
	public static void Log(string name, object data)
	{
		Log(name, data, false);
	}

	/// <summary> Calls Log(name, data, sessionId, false) </summary>
	/// <param name="name"> A name for the group of data to be stored, e.g. a minigame name </param>
	/// <param name="data"> The data </param>
	/// <param name="sessionID"> An ID for everything in this section, e.g. a release version </param>
	public static void Log(string name, object data, string sessionID)
	{
		Log(name, data, sessionID, false);
	}

	/// <summary> Calls Log(name, data, sessionId, appendData) </summary>
	/// <param name="name"> A name for the group of data to be stored, e.g. a minigame name </param>
	/// <param name="data"> The data </param>
	/// <param name="appendData"> Whether the data should be appended to the current group of data </param>
	public static void Log(string name, object data, bool appendData)
	{
		if (!InfoController.get.HasVariable("SessionID"))
		{
			InfoController.get.SetVariable("SessionID", Path.GetRandomFileName());
		}
		string sessionID = InfoController.get.GetVariable<string>("SessionID");
		Log(name, data, sessionID, appendData);
	}

	/// <summary> Makes a request to a PHP file on the a webserver to store the data </summary>
	/// <param name="name"> A name for the group of data to be stored, e.g. a minigame name </param>
	/// <param name="data"> The data </param>
	/// <param name="sessionID"> An ID for everything in this section, e.g. a release version </param>
	/// <param name="appendData"> Whether the data should be appended to the current group of data </param>
	public static void Log(string name, object data, string sessionID, bool appendData)
	{
		if (Application.platform == RuntimePlatform.OSXWebPlayer ||
		    Application.platform == RuntimePlatform.WindowsWebPlayer)
			get.StartCoroutine(get.Store(name, data, sessionID, appendData));
		else if (Application.platform == RuntimePlatform.OSXEditor ||
		         Application.platform == RuntimePlatform.WindowsEditor)
			Debug.Log (string.Format("Name: [{0}]\tSessionID: [{2}]\tAppendDate: [{3}]\ndata: {1}\n",
			                         name, data != null ? data.ToString() : string.Empty, sessionID, appendData));
	}

	/// <summary> Runs coroutine to store the data </summary>
	/// <param name="name"></param>
	/// <param name="data"></param>
	/// <param name="sessionID"></param>
	/// <param name="appendData"></param>
	private IEnumerator Store(string name, object data, string sessionID, bool appendData)
	{
		string type = GetDataType(data);
		WWWForm form = new WWWForm();
		form.AddField("sessionid", sessionID);
		form.AddField("name", name);
		form.AddField("type", type);
		form.AddField("data", data != null ? data.ToString() : string.Empty);
		if (appendData)
		{
			form.AddField("append", "true");
		}
		WWW www = new WWW(url, form);
		if (www != null)
		{
			yield return www;
		}
		else
		{
			Debug.LogWarning(string.Format("WWW was null"));
		}
		if (www != null && www.error != null)
		{
			Debug.LogWarning(string.Format("WWW returned an error: {0}", www.error));
		}
	}

	/// <summary> Determines what data type is required for the PHP file </summary>
	/// <param name="data"> Data that is being transferred. Must be one of several supported types (match the PHP file) </param>
	private string GetDataType(object data)
	{
		if (data != null)
		{
			switch(data.GetType().ToString())
			{
			case "System.String":
				return "string";
			case "System.Single":
			case "System.Int32":
				return "float";
			case "System.Boolean":
				return "bool";
			default:
				Debug.Log(string.Format("Data type ({0}) not supported", data.GetType().ToString()));
				return "string";
			}
		}
		else
		{
			return "string";
		}
	}
}
