using System.Collections.Generic;
using UnityEngine;

//One explosion touching several hitboxes of a player damages that player once.
public class Player_HitBoxLimit : MonoBehaviour {
    float damageWindow = 0.2f;
    Dictionary<string, float> lastDamageTime = new Dictionary<string, float>();

    public bool CanAcceptDamageFrom(string _attackerName) {
        float lastTime;
        if (lastDamageTime.TryGetValue(_attackerName, out lastTime) && Time.time - lastTime < damageWindow) {
            return false;
        }
        lastDamageTime[_attackerName] = Time.time;
        return true;
    }
}
