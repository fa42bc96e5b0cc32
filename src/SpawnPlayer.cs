using Animations;
using UnityEngine;

public class SpawnPlayer : MonoBehaviour {

    public PlayerNum Player;

    private void Start()
    {
        // Moves the first scavenger whose PlayerNum matches to this spawn point, shows it and its
        // indicator, then stops. If none match, nothing happens.
        ScavengerAnimatonController [] panicos = GameObject.FindObjectsOfType<ScavengerAnimatonController>();
        foreach (ScavengerAnimatonController panico in panicos)
        {
            if (panico.PlayerNum == Player)
            {
                panico.transform.position = this.transform.position;
                panico.gameObject.SetActive(true);
                panico.GetComponent<Scavenger>().SetPlayerIndicatorActive(true);
                return;
            }
        }
    }
}
