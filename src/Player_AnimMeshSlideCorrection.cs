using UnityEngine;

public class Player_AnimMeshSlideCorrection : MonoBehaviour
{
    public bool isON = true;
    Vector3 RelSrtPos;

    // Use this for initialization
    void Start()
    {
        RelSrtPos = transform.localPosition;

        // Once a second, snaps this mesh back to its starting local position and zero local
        // rotation.
        InvokeRepeating("CorrectPosition", 0f, 1f);
    }
 
    // Update is called once per frame
    void Update()
    {
    }

    void CorrectPosition()
    {
        if(isON){
            transform.localPosition = RelSrtPos;
            transform.localEulerAngles = Vector3.zero;
        }
    }
}
