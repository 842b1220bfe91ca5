/*
 * Networked helmet item exposing its two mesh renderers.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Item_usHelmet : NetworkBehaviour {

    public MeshRenderer rendMesh, rendMesh2;

	void Awake () {
	
	}
}
