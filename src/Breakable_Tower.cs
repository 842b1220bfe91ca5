/*
 * Adds up incoming damage, and once the total reaches 200 breaks every child Breakable_Wall here
 * and, through a client RPC, on clients. Because damage is never reset, every later call repeats
 * both.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Breakable_Tower : NetworkBehaviour {

    public int damage;

    private Breakable_Wall[] ChildWallScript;

	private void Start()
    {

    }

	private void Update()
    {
	
	}

    public void TowerTakeDamage(int _damage)
    {
        damage += _damage;

        if (damage >= 200)
        { 
            RpcBreakTower(); 
            BreakTower();
        }
    }

    private void BreakTower()
    {
        ChildWallScript = gameObject.GetComponentsInChildren<Breakable_Wall>();
        foreach (Breakable_Wall breakableWall in ChildWallScript)
        {
            breakableWall.BreakWall();
        }
    }

    [ClientRpc]
    private void RpcBreakTower()
    {
        BreakTower();
    }
}
