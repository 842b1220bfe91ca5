/*
 * Controls a networked parachute: Start sets graded drag on its cloth rigidbodies, OpenChute swaps
 * the packed pack for the deployed chute, and Update then eases blend shape 0 down from 100 toward
 * open. DestroyChute removes the object through a server command after ten seconds.
 */
using UnityEngine;
using UnityEngine.Networking;


public class Item_Parachute : NetworkBehaviour {

    public GameObject[] StrapsToHingeToCharacter;
    public GameObject packBeforeOpened;
    public GameObject packOpened;
    public GameObject packBone;
    public Rigidbody rbCenter;
    public Rigidbody[] rbRing1;
    public Rigidbody[] rbRing2;
    public Rigidbody[] rbStraps;
    public SkinnedMeshRenderer ChuteMorph;
    public bool ChuteOpened = false;
    float morphBlend = 100;

    public MeshRenderer rendMesh;
    public AudioSource ParachuteAudioScource;

    void Start() {
        // Drag falls from the center (8) to ring 1 (7), ring 2 (6) and the straps (2) at equal
        // mass, so the canopy center lags most.
        rbCenter.drag = 8;
        rbCenter.angularDrag = 10;
        rbCenter.mass = 1;
        foreach(Rigidbody rb in rbRing1){
            rb.drag = 7;
            rb.angularDrag = 10;
            rb.mass = 1;
        }
        foreach (Rigidbody rb in rbRing2)
        {
            rb.drag = 6;
            rb.angularDrag = 10;
            rb.mass = 1;
        }
        foreach (Rigidbody rb in rbStraps)
        {
            rb.drag = 2;
            rb.angularDrag = 4;
            rb.mass = 1;
        }
    }

    void Update()
    {
        MorphChuteOpening();
    }

    private void MorphChuteOpening()
    {
        if (ChuteOpened)
        {
            if (morphBlend > 0)
            {
                // At 120 per second the weight goes from 100 to zero in about 0.83 seconds; the
                // final step may dip below zero, after which updates stop.
                morphBlend -= 120 * Time.deltaTime;
                ChuteMorph.SetBlendShapeWeight(0, morphBlend);
            }
        }
    }
    public void OpenChute() {
        if (!ChuteOpened)
        {
            packBeforeOpened.GetComponent<Rigidbody>().isKinematic = true;
            packBeforeOpened.GetComponent<BoxCollider>().enabled = false;
            packBeforeOpened.GetComponent<MeshRenderer>().enabled = false;


            packOpened.transform.parent = null;
            packBone.GetComponentInChildren<Collider>().enabled = false;

            packOpened.SetActive(true);

            ChuteOpened = true;
        }
    }

    public void DestroyChute()
    {
        Invoke("CmdDestroyItem", 10);
    }

    [Command]
    void CmdDestroyItem()
    {
        NetworkServer.Destroy(gameObject);
    }
}
