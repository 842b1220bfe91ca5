/*
 * Holds a single public typing flag and has no behaviour.
 */
using UnityEngine;

public class Player_SpeechBubble : MonoBehaviour {
    public bool isTyping;
}
