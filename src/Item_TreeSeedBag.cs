/*
 * Networked bag whose seed count, starting at 12, is synced to clients by the server.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Item_TreeSeedBag : NetworkBehaviour {


    [SyncVar(hook = "OnNumOfTreeSeedsInBagChange")]
    public int numOfTreeSeedsInBag = 12;


    void OnNumOfTreeSeedsInBagChange(int _numOfSeeds)
    {
        numOfTreeSeedsInBag = _numOfSeeds;
    }
}
