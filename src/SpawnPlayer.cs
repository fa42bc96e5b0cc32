/*
 * On Start, moves the scavenger whose PlayerNum matches Player onto this spawn point. It then
 * activates that scavenger and shows its indicator label.
 */
using Animations;
using UnityEngine;

public class SpawnPlayer : MonoBehaviour {

    public PlayerNum Player;

    private void Start()
    {
        ScavengerAnimatonController [] scavengers = GameObject.FindObjectsOfType<ScavengerAnimatonController>();
        foreach (ScavengerAnimatonController scavenger in scavengers)
        {
            // Returns at the first match, so other scavengers sharing the same PlayerNum are left
            // where they are.
            if (scavenger.PlayerNum == Player)
            {
                scavenger.transform.position = this.transform.position;
                scavenger.gameObject.SetActive(true);
                scavenger.GetComponent<Scavenger>().SetPlayerIndicatorActive(true);
                return;
            }
        }
    }
}
