/*
 * Breaks a named child piece of a building on the server and on every client, and keeps a running
 * count of broken pieces.
 */
using UnityEngine;
using UnityEngine.Networking;

//A building whose Envi_BreakBuildingPiece children take their FX and sounds from here.
public class Environment_BuildingBreakable : NetworkBehaviour {
    public GameObject breakFX_Prefab;
    public AudioClip[] breakAndImpactSounds;
    public AudioSource audioSource;
    public Transform audioSourceTrans;
    public int brokenPiecesCount;

    /// <summary>
    /// Adds to the total rather than setting it, so callers pass only the number of pieces that
    /// just broke.
    /// </summary>
    public void CountBrokenPieces(int _count) {
        brokenPiecesCount += _count;
    }

    /// <summary>
    /// Runs on the server when a client calls it, breaks the piece there, then sends the same name
    /// to all clients.
    /// </summary>
    [Command]
    public void CmdBreakSpecificPiece(string _pieceName) {
        BreakSpecificPiece(_pieceName);
        RpcBreakSpecificPiece(_pieceName);
    }

    [ClientRpc]
    void RpcBreakSpecificPiece(string _pieceName) {
        BreakSpecificPiece(_pieceName);
    }

    void BreakSpecificPiece(string _pieceName) {
        foreach (Envi_BreakBuildingPiece piece in GetComponentsInChildren<Envi_BreakBuildingPiece>()) {
            // Every unbroken child with a matching name breaks; pieces already flagged broken are
            // skipped.
            if (piece.name == _pieceName && !piece.isBroken) {
                piece.BreakPiece();
            }
        }
    }
}
