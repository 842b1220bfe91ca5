/*
 * Runs a bouncing movement mode on physics steps. On the local player, held direction buttons add
 * sideways and forward velocity. On every instance, a short ray cast from bounceTrans along its
 * forward axis against mask sets a new vertical speed when it reaches ground. Each bounce blocks
 * further bounces for 0.1 s, plays a sound, and the owner relays that sound through the server to
 * other clients. Start disables the component, so none of this runs until it is enabled from
 * outside.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_PogoStick : NetworkBehaviour {
    public Transform bounceTrans;
    private bool isRidingPogoStick;
    private bool isReadyToBounceAgain = true;
    private Vector3 relVelocity;
    private Rigidbody rb;
    private Player_PickupItems playerItemsScript;
    public AudioSource pogoAudioS;
    public LayerMask mask;

    private float airControlForce = 200.0f;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        playerItemsScript = GetComponent<Player_PickupItems>();
        this.enabled = false;
    }
    void FixedUpdate()
    {
        if (isLocalPlayer)
        {
            ControlPogoStick();
        }
        if (isReadyToBounceAgain)
        {
            PogoRaycast();
        }
    }
    void ControlPogoStick()
    {
        // Velocity is converted into local space, so the ±7 checks below limit speed along the
        // player's own forward and right axes.
        relVelocity = transform.InverseTransformDirection(rb.velocity);
       
        if (Input.GetButton("Forward") && relVelocity.z < 7.0f)
        {
            // Time.deltaTime inside FixedUpdate is the fixed step, so at 0.02 s each press adds
            // 200 × 0.02 = 4 m/s. The cap is checked before the push, so a speed of 6 can become
            // 10.
            rb.AddRelativeForce(new Vector3(0, 0, airControlForce) * Time.deltaTime, ForceMode.VelocityChange);
        }
        if (Input.GetButton("Backwards") && relVelocity.z > -7.0f)
        {
            rb.AddRelativeForce(new Vector3(0, 0, -airControlForce) * Time.deltaTime, ForceMode.VelocityChange);
        }
        if (Input.GetButton("Strafe Left") && relVelocity.x > -7.0f)
        {
            rb.AddRelativeForce(new Vector3(-airControlForce, 0, 0) * Time.deltaTime, ForceMode.VelocityChange);
        }
        if (Input.GetButton("Strafe Right") && relVelocity.x < 7.0f)
        {
            rb.AddRelativeForce(new Vector3(airControlForce, 0, 0) * Time.deltaTime, ForceMode.VelocityChange);
        }

    }
    void PogoRaycast()
    {

        float bounceMultiplyer = 1.0f;
        float bounceAddition = 1.0f;

        //Skill and randomness to boucing
        if (Input.GetButton("Jump"))
        {
            bounceMultiplyer = 1.1f;
            bounceAddition = 1.0f;
        } else
        {
            bounceMultiplyer = 0.85f;
            bounceAddition = 0.0f;
        }



        relVelocity = transform.InverseTransformDirection(rb.velocity);
        RaycastHit hit;
        if (Physics.Raycast(bounceTrans.position, bounceTrans.forward, out hit, 0.6f, mask))
        {
            // Holding Jump while landing at 10 m/s gives 10 × 1.1 + 1 = 12. Without Jump it gives
            // 10 × 0.85 = 8.5, so bounces shrink unless Jump is held.
            float myYvelocity = (Mathf.Abs(rb.velocity.y) * bounceMultiplyer) + bounceAddition;
            // The clamp has a random floor of 2.5–3.5, so slow landings still hop. Its ceiling is
            // 18–24, because the integer Random.Range excludes 25.
            rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(myYvelocity, Random.Range(2.5f, 3.5f), Random.Range(18, 25)), rb.velocity.z);
            isReadyToBounceAgain = false;
            Invoke("DelayBounce", 0.1f);
            // Volume scales with bounce speed over 2..20, so 12 gives 0.6, and the result always
            // lies between 0.1 and 1.
            float myAudioVolume = Mathf.Clamp(myYvelocity, 2, 20) / 20;
            PlaySound(myAudioVolume);
            if (isLocalPlayer)
            {
                CmdPogoSound(myAudioVolume);
            }
        }

    }
    void DelayBounce()
    {
        isReadyToBounceAgain = true;
    }
    /// <summary>
    /// Runs on the server, which forwards the volume to every client.
    /// </summary>
    [Command]
    void CmdPogoSound(float _volume)
    {
        RpcPogoSound(_volume);
    }
    [ClientRpc]
    void RpcPogoSound(float _volume)
    {
        // The owning client skips the sound here because it already played it in PogoRaycast.
        if (!isLocalPlayer)
        {
            PlaySound(_volume);
        }
    }
    void PlaySound(float _volume)
    {
        pogoAudioS.volume = _volume;
        // Louder bounces also sound higher, adding up to a third to a random pitch of 0.8–1.2.
        pogoAudioS.pitch = Random.Range(0.8f, 1.2f) + (_volume / 3.0f);
        pogoAudioS.Play();
    }
}
