/*
 * Destroys its own GameObject once the shared player has moved more than 50 units past it along z,
 * checking once a second through a coroutine that restarts itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartTileDestroyer : MonoBehaviour {

    // Use this for initialization
    void Start () {
        StartCoroutine(CheckDistance());
    }

    private IEnumerator CheckDistance()
    {
        yield return new WaitForSeconds(1f);

        if(PlayerController._sharedInstance.transform.position.z > this.transform.position.z + 50f)
        {
            Destroy(this.gameObject);
        }
        else
        {
            StartCoroutine(CheckDistance());
        }
    }
}
