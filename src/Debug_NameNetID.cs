/*
 * Debug toggle on F7: the first press labels every networked object with a canvas showing its
 * name, the next press removes all Debug-tagged objects, and the presses keep alternating.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Debug_NameNetID : NetworkBehaviour
{
    public GameObject debugCanvasPrefab;
    
    bool hide = false;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F7)) 
        {
            if(!hide)
            {
                AddTextNameDisplaysToNetIDObjects();
                
            }
            else
            {
                DeleteDebugCanvases();
            }

            hide = !hide;
        }
    }

    void AddTextNameDisplaysToNetIDObjects()
    {
        int Count = 0;
        // First of all get rid of any prefabs
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Debug");
        // Clearing earlier labels first keeps repeated calls from stacking duplicates.
        foreach(GameObject u in temp)
        {
            Destroy(u);
        }

        

        NetworkIdentity[] items = FindObjectsOfType<NetworkIdentity>();
        

        foreach (NetworkIdentity i in items)
        {
            Count += 1;
            GameObject debugCanvas =
                Instantiate(debugCanvasPrefab, i.transform.position, i.transform.rotation);
            // Parenting makes the label follow the object as it moves.
            debugCanvas.transform.parent = i.transform;
            debugCanvas.GetComponentInChildren<UnityEngine.UI.Text>().text = i.transform.name;
            debugCanvas.transform.LookAt(Camera.main.transform.position);
            // After LookAt the canvas forward points at the camera, so this moves the label 1.1
            // units toward the viewer, in front of the object.
            debugCanvas.transform.position += debugCanvas.transform.forward * 1.1f;
        }

        DebugConsole.Log("Number of Net IDs in scene :" + Count.ToString()) ;
    }

    void DeleteDebugCanvases()
    {
        GameObject[] temp = GameObject.FindGameObjectsWithTag("Debug");
        foreach (GameObject u in temp)
        {
            Destroy(u);
        }
    }

}
