/*
 * Breaks any BBreakPiece-tagged piece that enters this trigger, and deals 10000 damage to the tree
 * that owns any Tree-tagged collider that enters it.
 */
using UnityEngine;

public class Biplane_WallSmasherTrigger : MonoBehaviour {

	
	private void OnTriggerEnter(Collider col)
    {
        if ( col.tag == "BBreakPiece")
        {
            col.GetComponent<Envi_BreakBuildingPiece>().BreakPiece();
        }
        if(col.tag == "Tree")
        {
            col.GetComponentInParent<Environment_Tree>().DamageTree(10000);
        }
    }
}
