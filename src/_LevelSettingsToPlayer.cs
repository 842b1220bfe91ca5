/*
 * Holds level-wide flags, vehicle and crate prefabs, HUD Text and panel references, and a co-op
 * kill count. ToolTip writes text into toolTipText and records when it should end; Update clears
 * the text once that time has passed.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

//The level's settings and HUD, read by every player.
public class _LevelSettingsToPlayer : NetworkBehaviour {
    public bool isDevMode;
    public bool friendlyFire;
    public bool bloodEffects;
    public bool isCTF;
    public GameObject biplanePrefab;
    public GameObject OstrichPrefab;
    public GameObject ParaCratePrefab;
    public Text ammoText;
    public Text ammoInClipText;
    public Text reloadingText;
    public Text GrenadeText;
    public Text COOP_EnemiesKilledText;
    public Text toolTipText;
    public GameObject AmmoHudSet;
    public GameObject GrenadeHudSet;
    [SyncVar]
    public int COOPEnemiesKilledCount;
    /// <summary>
    /// A value of zero means no tooltip is waiting to be cleared.
    /// </summary>
    float toolTipEndTime;

    void Update() {
        // For example, ToolTip called at time 10 for 3 seconds is cleared by the first Update with
        // Time.time at or past 13. The timer is then reset to 0, so it is not checked again.
        if (toolTipEndTime > 0 && Time.time >= toolTipEndTime) {
            toolTipText.text = string.Empty;
            toolTipEndTime = 0;
        }
    }

    /// <summary>
    /// Each call replaces the current text and its end time, even while an earlier tooltip is still
    /// showing.
    /// </summary>
    public void ToolTip(string _text, float _seconds, int _priority) {
        toolTipText.text = _text;
        toolTipEndTime = Time.time + _seconds;
    }
}
