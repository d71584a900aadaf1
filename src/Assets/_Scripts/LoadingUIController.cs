/*
 * Toggles the loading screen and plays its particle effect on every call.
 */
using UnityEngine;

public class LoadingUIController : MonoBehaviour
{
    public ParticleSystem _loadingEffect;

    public void SetOnOffLoadingUI(bool isOn)
    {
        this.gameObject.SetActive(isOn);

        _loadingEffect.Play();
    }
}
