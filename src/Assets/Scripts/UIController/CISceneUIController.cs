/*
 * Boots the first scene. Awake clears two PlayerPrefs flags and loads equipment data. Start sets
 * up purchasing, Google Play Games, authorization and the UI language. When authorization's
 * save-end callback fires, the code moves on to the game scene.
 */
using UnityEngine;

public class CISceneUIController : MonoBehaviour 
{
    /******************* Value *******************/
	private bool _isLoadWeapon = false;
	private bool _isLoadArmor = false;
	
	/****************** Function ******************/
	private void Awake() {
		PlayerPrefs.SetInt("IsRestart", 0);
		PlayerPrefs.SetInt("IsRestore", 0);
		
		EquipmentInfoManager.GetSharedInstance().LoadWeaponFileFromAsset();
		EquipmentInfoManager.GetSharedInstance().LoadArmorFileFromAsset();
		AuthorizeManager.GetSharedInstance();
	}
	
	private void Start() {
		UnityInAppPurchaseManager.GetSharedInstance().InitInAppPurchase();
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate ();
		
		AuthorizeManager.GetSharedInstance().Authorize();
		AuthorizeManager.GetSharedInstance().saveEndCallback += LoadGameScene;
		
		int selectedLanguageIndex = 0;

		// -1 means no language has been stored yet. In that case the device language code is
		// mapped to an index and saved, and later launches reuse the saved index.
		if(GameDataManager.GetSelectedLanguageIndex() == -1) {
			Debug.Log (PlugInManager._sharedInstance.GetLanguageCode());
			selectedLanguageIndex = LocalizationManager.GetSharedInstance().LocalCodeToLocalIndex(PlugInManager._sharedInstance.GetLanguageCode());

			GameDataManager.SetSelectedLanguageIndex(selectedLanguageIndex);
		}
		else  {
			selectedLanguageIndex = GameDataManager.GetSelectedLanguageIndex();
		}
		
		LocalizationManager.GetSharedInstance().LoadScript(selectedLanguageIndex);
		
		GameDataManager.SetIsFromCIScene(true);
	}

	private void LoadGameScene() {
		// Requests the time trial season result, then starts loading GameScene asynchronously.
		AuthorizeManager.GetSharedInstance ().GetTimeTrialSeasonResult (false);
		Application.LoadLevelAsync("GameScene");
	}
}
