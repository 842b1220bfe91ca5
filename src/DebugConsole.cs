using System.Collections.Generic;
using UnityEngine;

public class DebugConsole : MonoBehaviour {
    public static List<string> lines = new List<string>();

    public static void Log(string _message) {
        lines.Add(_message);
        Debug.Log(_message);
    }
}
