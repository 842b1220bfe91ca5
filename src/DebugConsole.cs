/*
 * Forwards a message unchanged to Unity's Debug.Log through a static helper.
 */
using UnityEngine;

public class DebugConsole : MonoBehaviour {
    public static void Log(string _message) {
        Debug.Log(_message);
    }
}
