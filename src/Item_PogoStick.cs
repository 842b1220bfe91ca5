/*
 * Networked pogo stick item exposing its bounce transform and audio source.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Item_PogoStick : NetworkBehaviour {

    public Transform bounceTrans;
    public AudioSource pogoAudioS;
}
