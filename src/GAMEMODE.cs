/*
 * Keeps two team scores; CTFChangeScore adds points to team 1 or team 2 and ignores any other team
 * number.
 */
using UnityEngine;

public class GAMEMODE : MonoBehaviour {
    public int team1Score;
    public int team2Score;

    public void CTFChangeScore(int _team, int _pointsToAdd) {
        if (_team == 1) {
            team1Score += _pointsToAdd;
        }
        if (_team == 2) {
            team2Score += _pointsToAdd;
        }
    }
}
