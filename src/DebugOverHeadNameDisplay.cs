/*
 * Turns the object to face the main camera every two seconds.
 */
using UnityEngine;

public class DebugOverHeadNameDisplay : MonoBehaviour
{
    void Awake()
    {
        InvokeRepeating("UpdateName", 2f, 2f);
    }

    void UpdateName()
    {
        transform.LookAt(Camera.main.transform.position);
    }
    
}
