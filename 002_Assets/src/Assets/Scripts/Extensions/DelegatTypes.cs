/// <summary>
/// Shared delegate signatures for callbacks taking nothing, an int, a string, or a string-to-string
/// dictionary.
/// </summary>
public delegate void Callback();
public delegate void ProcessInput();

public delegate void IntCallback(int value);
public delegate void StringCallback(string value);
public delegate void TableCallback(System.Collections.Generic.Dictionary<string, string> value);
public delegate void SignalHandler(string message);
