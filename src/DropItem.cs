/*
 * Networked pickup that becomes collectable 1.7 seconds after it appears and, unless
 * isDetroyedAfterSeconds is off, is removed by the server after secondsUntilDestroyed seconds.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DropItem : NetworkBehaviour
{
    public bool isCoin = false;
    public bool isGrenade = false;
    public bool isSniper = false;
    public bool isBazooka = false;
    public bool isM4 = false;
    public bool isAK = false;
    public bool isFlagT1 = false;
    public bool isFlagT2 = false;
    public bool isFlagBaseT1 = false;
    public bool isFlagBaseT2 = false;
    public bool isUSHelmet = false;
    public bool isAviatorMask = false;

    [SyncVar]
    public int ammo;

    [SyncVar]
    public int ammoInClip;

    /// <summary>
    /// With a hook set, a UNet SyncVar is not assigned automatically on clients, so
    /// isReadyToPickupSV stores the received value itself.
    /// </summary>
    [SyncVar(hook = "isReadyToPickupSV")] public bool isReadyToPickup = false;

    public bool isDetroyedAfterSeconds = true;
    public float secondsUntilDestroyed = 20f;

    void Awake()
    {
        Invoke("SetIsReadyToPickupToTrue", 1.7f);
        // The delay is read once here, so changing secondsUntilDestroyed after Awake does not
        // reschedule removal.
        Invoke("DestroyItem", secondsUntilDestroyed);
    }

    void isReadyToPickupSV(bool _bool)
    {
        isReadyToPickup = _bool;
    }

    void SetIsReadyToPickupToTrue()
    {
        isReadyToPickup = true;
    }

    void DestroyItem()
    {
        if (!isServer)
        {
            return;
        }

        if (!isDetroyedAfterSeconds)
        {
            return;
        }

        NetworkServer.Destroy(gameObject);
    }


}
