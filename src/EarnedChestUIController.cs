/*
 * Fills a chest reward panel for a given chest type. It sets the localized chest name and a
 * low-to-high range line, then places the range labels one after another. The Small chest shows
 * two fixed numbers in a single colour, while the other types show bracketed rarity names from a
 * type-specific lowest rarity up to rarity 4. The chest image then switches to the sprite whose
 * index is the enum's integer value.
 */
using UnityEngine;
using UnityEngine.UI;

public class EarnedChestUIController : MonoBehaviour
{
    #region UI Components
    public Image _earnedChestImage;
    public Text _earnedChestText;
    public Text _chanceForText;
    public Text _bottomRarityText;
    public Text _swungDashText;
    public Text _topRarityText;
    #endregion

    /// <summary>
    /// The prefix and layout run for every type; an unlisted type keeps the previous name and range
    /// texts.
    /// </summary>
    public void SetChestType(TargetTileController.ChestType chestType)
    {
        LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CONTENTS_LARGE", true, ref _chanceForText);
        _chanceForText.text = "-" + _chanceForText.text;

        switch (chestType)
        {
            case TargetTileController.ChestType.Small:
                LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CHEST_SMALL", false, ref _earnedChestText);
                // The Small chest shows the numbers 500 and 1800 instead of rarity names, both in
                // rarity colour 3.
                _bottomRarityText.text = "500";
                _bottomRarityText.color = Constants._rarityColor[3];
                _topRarityText.text = "1800";
                _topRarityText.color = Constants._rarityColor[3];
                break;
            case TargetTileController.ChestType.Large:
                LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CHEST_LARGE", false, ref _earnedChestText);
                _bottomRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[0]) + "]";
                _bottomRarityText.color = Constants._rarityColor[0];
                _topRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[4]) + "]";
                _topRarityText.color = Constants._rarityColor[4];
                break;
            case TargetTileController.ChestType.Great:
                LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CHEST_GREAT", false, ref _earnedChestText);
                _bottomRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[1]) + "]";
                _bottomRarityText.color = Constants._rarityColor[1];
                _topRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[4]) + "]";
                _topRarityText.color = Constants._rarityColor[4];
                break;
            case TargetTileController.ChestType.Epic:
                LocalizationManager.GetSharedInstance().SetLabelLocalization("MARKET_CHEST_EPIC", false, ref _earnedChestText);
                _bottomRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[2]) + "]";
                _bottomRarityText.color = Constants._rarityColor[2];
                _topRarityText.text = "[" + LocalizationManager.GetSharedInstance().GetLocalizedString(Constants._rarityStringKey[4]) + "]";
                _topRarityText.color = Constants._rarityColor[4];
                break;
            default:
                break;
        }

        // Unlike the other two labels, this one takes its y from the prefix label, so it lines up
        // with the prefix row. Its x is the prefix's x plus its preferredWidth plus 10.
        _bottomRarityText.rectTransform.anchoredPosition =
                new Vector2(_chanceForText.rectTransform.anchoredPosition.x + _chanceForText.preferredWidth + 10f,
                    _chanceForText.rectTransform.anchoredPosition.y);
        _swungDashText.rectTransform.anchoredPosition =
            new Vector2(_bottomRarityText.rectTransform.anchoredPosition.x + _bottomRarityText.preferredWidth + 10f,
                _swungDashText.rectTransform.anchoredPosition.y);
        _topRarityText.rectTransform.anchoredPosition =
            new Vector2(_swungDashText.rectTransform.anchoredPosition.x + _swungDashText.preferredWidth + 10f,
                _topRarityText.rectTransform.anchoredPosition.y);

        // The cast ties the sprite index to the enum order, so reordering ChestType changes which
        // sprite shows.
        _earnedChestImage.GetComponent<SpriteChangeController>().SetSprite((int)chestType, false);
    }
}
