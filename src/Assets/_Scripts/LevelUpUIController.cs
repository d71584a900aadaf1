/*
 * Shows the level-up panel, where the player spends stat points on three stat slots and then
 * claims a small chest. SetOnOffLevelUpUI(true) refreshes the player's parameters, fills each slot
 * from game data and registers the Android back handler. Both the reward button and that handler
 * add a small chest, close the panel, generate a new target tile and call SetTarget(false); only
 * the reward button also unregisters the handler. Each plus press adds one level to the stat's
 * game data entry, refreshes the player's derived values and redraws the panel. Stat levels cap at
 * 99.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpUIController : MonoBehaviour
{
    public Text _levelText;
    public Text _remainStatPointText;
    public GameObject[] _statSlotUI;
    public GameObject[] _statUpEffect;
    public Button _getRewardButton;
    
	void Awake ()
    {
        // Disables the plus button of any stat already at 99. SetStatSlotUI sets interactability
        // again each time the panel is shown.
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint) == 99)
        {
            _statSlotUI[0].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
        }
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.AttackPoint) == 99)
        {
            _statSlotUI[1].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
        }
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.FatalityPoint) == 99)
        {
            _statSlotUI[2].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
        }

        // The slot index passed here also picks the stat type and the game data ID inside
        // PlusStatButtonEvent.
        _statSlotUI[0].transform.Find("PlusButton").GetComponent<Button>().onClick.AddListener(() => 
            { PlusStatButtonEvent(0); });
        _statSlotUI[1].transform.Find("PlusButton").GetComponent<Button>().onClick.AddListener(() =>
        { PlusStatButtonEvent(1); });
        _statSlotUI[2].transform.Find("PlusButton").GetComponent<Button>().onClick.AddListener(() =>
        { PlusStatButtonEvent(2); });

        _getRewardButton.onClick.AddListener(() =>
	    {
            AudioManager.GetSharedInstance().PlayAudioSource("Button");

            // Removes the back handler first, then follows the same steps as
            // LevelUpUIBackButtonEvent.
            AndroidBackButtonManager._sharedInstance.RemoveBackButtonEvent(LevelUpUIBackButtonEvent);
            PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Small);
            PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Small);
            SetOnOffLevelUpUI(false);
            GameManager._sharedIntance.GenerateTargetTile();
            GameManager._sharedIntance.SetTarget(false);
        });
	}
    
    public void SetOnOffLevelUpUI(bool isOn)
    {
        gameObject.SetActive(isOn);

        if (isOn)
        {
            SetStatUI();
            // Lets the Android back key claim the same reward as the reward button.
            AndroidBackButtonManager._sharedInstance.SetBackButtonEvent(LevelUpUIBackButtonEvent);
        }
    }

    void LevelUpUIBackButtonEvent()
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");

        PlayerController._sharedInstance._earnedChestList.Add(TargetTileController.ChestType.Small);
        PlayUIController._sharedInstance.PlayGetChestUI(TargetTileController.ChestType.Small);
        SetOnOffLevelUpUI(false);
        GameManager._sharedIntance.GenerateTargetTile();
        GameManager._sharedIntance.SetTarget(false);
    }

    void SetStatUI()
    {
        // Parameters are refreshed before any text is read, so the level, bonuses and remaining
        // points are current.
        PlayerController._sharedInstance._paramCtrl.RefreshParameter();

        _levelText.text = PlayerController._sharedInstance._paramCtrl._characterLevel.ToString();

        // Fills one pass for each of the three slots, matching _statSlotUI indices 0 to 2.
        for (int i = 0; i < 3; ++i)
        {
            SetStatSlotUI(i);
        }

        _remainStatPointText.text = PlayerController._sharedInstance._paramCtrl._remainStatPoint.ToString();

    }

    void SetStatSlotUI(int index)
    {
        Text nameText = _statSlotUI[index].transform.Find("StatNameText").GetComponent<Text>();
        Text statText = _statSlotUI[index].transform.Find("StatText").GetComponent<Text>();
        Button plusButton = _statSlotUI[index].transform.Find("PlusButton").GetComponent<Button>();
        Text pointText = _statSlotUI[index].transform.Find("CurrentPointText").GetComponent<Text>();
        
        Text nextText = _statSlotUI[index].transform.Find("NextText").GetComponent<Text>();
        Text nextStatText = _statSlotUI[index].transform.Find("NextStatText").GetComponent<Text>();
        Text nextStatTypeText = _statSlotUI[index].transform.Find("NextStatTypeText").GetComponent<Text>();

        statText.text = "+" + PlayerController._sharedInstance._paramCtrl._pointPlusStat[index].ToString();
        // Places the bonus text 5 units to the right of the name text's rendered width, keeping
        // its own y position.
        statText.rectTransform.anchoredPosition = new Vector2(
            nameText.rectTransform.anchoredPosition.x + nameText.preferredWidth + 5, 
            statText.rectTransform.anchoredPosition.y);

        nextStatText.rectTransform.anchoredPosition = new Vector2(
            nextText.rectTransform.anchoredPosition.x + nextText.preferredWidth + 5,
            nextStatText.rectTransform.anchoredPosition.y);

        // Uses the position of nextStatText set just above, so these two moves must stay in this
        // order.
        nextStatTypeText.rectTransform.anchoredPosition = new Vector2(
            nextStatText.rectTransform.anchoredPosition.x + nextStatText.preferredWidth + 5,
            nextStatTypeText.rectTransform.anchoredPosition.y);

        PlayerParameterController.StatType statType = (PlayerParameterController.StatType)index;

        // Only the Fatality stat gets a percent suffix on its bonus.
        switch (statType)
        {
            case PlayerParameterController.StatType.Fatality:
                statText.text += "%";
                break;
        }

        // Stat levels are read from consecutive game data IDs starting at 20; for example, index 2
        // reads ID 22.
        int GameDataOffset = 20;

        int statLevel = (int)GameDataManager.GetGameData((GameDataManager.GameDataID)(GameDataOffset + index));

        pointText.text = "Lv." + statLevel.ToString() + " / 99";

        // The plus button is enabled only while the stat is below 99 and at least one point
        // remains.
        if (statLevel == 99 || PlayerController._sharedInstance._paramCtrl._remainStatPoint == 0)
        {
            plusButton.interactable = false;
        }
        else
        {
            plusButton.interactable = true;
        }
    }

    void PlusStatButtonEvent(int index)
    {
        AudioManager.GetSharedInstance().PlayAudioSource("Button");

        // Resetting normalizedTime to 0 replays the highlight from its start even if it is still
        // playing.
        _statUpEffect[index].GetComponent<Animation>()["UI_Hightlighting"].normalizedTime = 0;
        _statUpEffect[index].GetComponent<Animation>().Play("UI_Hightlighting");

        int GameDataOffset = 20;

        // This adds one level without checking here; the button states set in SetStatSlotUI are
        // what keep this within remaining points and the cap.
        GameDataManager.AddGameData((GameDataManager.GameDataID)(GameDataOffset + index), 1);

        PlayerController._sharedInstance._paramCtrl.RefreshParameter();
        SetStatUI();

        // Stores half the fatality diameter as the radius before rebuilding the fatality bounds.
        PlayerController._sharedInstance._fatalityRadius = PlayerController._sharedInstance._paramCtrl.GetFatalityDiameter() * 0.5f;
        PlayerController._sharedInstance.SetFatalityBounds();

        if (index == 0)
        {
            // Slot 0 also adds 5 to the current HP, so the health gain applies immediately.
            PlayerController._sharedInstance._playerHp += 5;
        }

        PlayUIController._sharedInstance.SetPlayerHp(PlayerController._sharedInstance._paramCtrl.GetHealth(), PlayerController._sharedInstance._playerHp);

        // Repeats the cap checks after the redraw, disabling any plus button whose stat has now
        // reached 99.
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.HealthPoint) == 99)
        {
            _statSlotUI[0].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
        }
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.AttackPoint) == 99)
        {
            _statSlotUI[1].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
        }
        if ((int)GameDataManager.GetGameData(GameDataManager.GameDataID.FatalityPoint) == 99)
        {
            _statSlotUI[2].transform.Find("PlusButton").GetComponent<Button>().interactable = false;
        }
    }

	// Update is called once per frame
	void Update ()
	{
	
	}
}
