/*
 * Swaps the weapon trail's material by index into _trailMaterial and shows or hides the
 * TrailRenderer.
 */
using UnityEngine;

// 무기 궤적 이펙트 (기본, 캔디 무기 2종)
public class AttackTrailController : MonoBehaviour
{
    public Material[] _trailMaterial;
    public TrailRenderer _trailRenderer;

    public void SetTrailEffectMaterial(int materialIndex)
    {
        _trailRenderer.sharedMaterial = _trailMaterial[materialIndex];
    }

    public void TrailEffectOn(bool isOn)
    {
        _trailRenderer.enabled = isOn;
    }
}
