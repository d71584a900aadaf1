/*
 * Reads the saved equipment choices from GameDataManager and, for each shown slot, enables at most
 * one renderer and reloads its material texture from Resources. It then sets the weapon trail and
 * particle effect based on the weapon index. The Constants tables for each slot map an equipment
 * index to the renderer position to enable. Call SetPlayerCostume after the saved indices change.
 * It also uses PlayerController._sharedInstance, which must already exist.
 */
using UnityEngine;

public class PlayerCostumeController : MonoBehaviour
{
	public enum EquipmentType
	{
		Weapon,
		Helm,
		UpperArmor,
		LowerArmor,
		Bracelet
	}

	/// <summary>
	/// The renderer arrays are indexed by the values in the matching Constants tables, not by the
	/// equipment index itself.
	/// </summary>
	public SkinnedMeshRenderer[] _weaponRenderer;
	public SkinnedMeshRenderer[] _helmRenderer;
	public SkinnedMeshRenderer[] _upperArmorRenderer;
	public SkinnedMeshRenderer[] _lowerArmorRenderer;

	public ParticleSystem _candyWeaponEffect;

	public void SetPlayerCostume()
	{
		int weaponIndex = GameDataManager.GetEquipmentIndex(EquipmentType.Weapon);
		for(int i = 0; i < _weaponRenderer.Length; ++i)
		{
			// Only the renderer whose position equals the table entry for the equipped weapon is
			// enabled. For example, if the table maps the weapon to 2, only _weaponRenderer[2]
			// stays visible.
			if(i == Constants._weaponRendererIndex[weaponIndex])
			{
				_weaponRenderer[i].enabled = true;
				// The old texture is unloaded before the new one is assigned. Because
				// sharedMaterial is changed, every renderer using that material is affected.
				Resources.UnloadAsset(_weaponRenderer[i].sharedMaterial.mainTexture);
				// The weapon texture name uses the table's renderer position plus "_0", while the
				// helm and armor names below use the saved index directly.
				_weaponRenderer[i].sharedMaterial.mainTexture = Resources.Load("Texture/WeaponTexture" + Constants._weaponRendererIndex[weaponIndex] + "_0") as Texture2D;
			}
			else
				_weaponRenderer[i].enabled = false;
		}

		int helmIndex = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.HelmIndex);
		for(int i = 0; i < _helmRenderer.Length; ++i)
		{
			if(i == Constants._helmRendererIndex[helmIndex])
			{
				_helmRenderer[i].enabled = true;
				Resources.UnloadAsset(_helmRenderer[i].sharedMaterial.mainTexture);
				_helmRenderer[i].sharedMaterial.mainTexture = Resources.Load("Texture/HelmTexture" + helmIndex) as Texture2D;
			}
			else
				_helmRenderer[i].enabled = false;
		}

		int upperArmorIndex = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.UpperArmorIndex);
		for(int i = 0; i < _upperArmorRenderer.Length; ++i)
		{
			if(i == Constants._upperArmorRendererIndex[upperArmorIndex])
			{
				_upperArmorRenderer[i].enabled = true;
				Resources.UnloadAsset(_upperArmorRenderer[i].sharedMaterial.mainTexture);
				_upperArmorRenderer[i].sharedMaterial.mainTexture = Resources.Load("Texture/ArmorTexture" + upperArmorIndex) as Texture2D;
			}
			else
				_upperArmorRenderer[i].enabled = false;
		}
		int lowerArmorIndex = (int)GameDataManager.GetGameData(GameDataManager.GameDataID.LowerArmorIndex);
		for(int i = 0; i < _lowerArmorRenderer.Length; ++i)
		{
			if(i == Constants._lowerArmorRendererIndex[lowerArmorIndex])
			{
				_lowerArmorRenderer[i].enabled = true;
				Resources.UnloadAsset(_lowerArmorRenderer[i].sharedMaterial.mainTexture);
				_lowerArmorRenderer[i].sharedMaterial.mainTexture = Resources.Load("Texture/BootsTexture" + lowerArmorIndex) as Texture2D;
			}
			else
				_lowerArmorRenderer[i].enabled = false;
		}

		int equipIndex = GameDataManager.GetEquipmentIndex(PlayerCostumeController.EquipmentType.Weapon);
		// Indices 17 and 18 turn on an endless attack trail with material 1 or 2 and play the
		// particle effect. Any other index resets the trail to material 0, switches it off and
		// stops the effect.
		if(equipIndex == 17)
		{
			PlayerController._sharedInstance._attackTrail.SetTrailEffectMaterial(1);
			PlayerController._sharedInstance._attackTrail.TrailEffectOn(true);
			PlayerController._sharedInstance._isInfiniteTrail = true;
			_candyWeaponEffect.Play();
		}
		else if(equipIndex == 18)
		{
			PlayerController._sharedInstance._attackTrail.SetTrailEffectMaterial(2);
			PlayerController._sharedInstance._attackTrail.TrailEffectOn(true);
			PlayerController._sharedInstance._isInfiniteTrail = true;
			_candyWeaponEffect.Play();
		}
		else
		{
			PlayerController._sharedInstance._attackTrail.SetTrailEffectMaterial(0);
			PlayerController._sharedInstance._attackTrail.TrailEffectOn(false);
			PlayerController._sharedInstance._isInfiniteTrail = false;
			_candyWeaponEffect.Stop();
		}
	}
}
