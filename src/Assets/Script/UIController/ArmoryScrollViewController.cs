/*
 * Builds the blacksmith's scrolling equipment list for one equipment type out of runtime-created
 * slots. Each slot is a button holding an icon, a localized name coloured by rarity, a level text
 * and four status images, and all slots are stacked under _content. SetScrollEquipmentType must
 * run first: it rebuilds the slots and the display order, sizes the content and marks the equipped
 * item. Sorting only moves slots around, so a slot's position in _itemSlot always equals its
 * equipment index, which SetFocus, SetEquipIcon and the click handlers rely on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 대장간 장비 목록 스크롤뷰
public class ArmoryScrollViewController : MonoBehaviour
{
    public RectTransform _content;
    /// <summary>
    /// Each slot takes this much height; the content height is slot count times this, so 3 slots
    /// give 330.
    /// </summary>
    public float _slotHeight = 110f;

    private PlayerCostumeController.EquipmentType _equipmentType;
    /// <summary>
    /// Indexed by equipment index and never reordered.
    /// </summary>
    private List<GameObject> _itemSlot = new List<GameObject>();
    /// <summary>
    /// Display order: entry i is the equipment index shown in row i.
    /// </summary>
    private List<int> _itemOrder = new List<int>();

    public void SetScrollEquipmentType(PlayerCostumeController.EquipmentType equipmentType)
    {
        _equipmentType = equipmentType;

        for (int i = 0; i < _itemSlot.Count; i++)
        {
            // Destroy takes effect at the end of the frame, while the list is cleared at once, so
            // old slots are no longer reachable from here.
            Destroy(_itemSlot[i]);
        }
        _itemSlot.Clear();
        _itemOrder.Clear();

        // A count of 0 leaves an empty list with zero content height.
        for (int i = 0; i < Constants._equipmentCount[(int)equipmentType]; i++)
        {
            _itemSlot.Add(CreateItemSlot(i));
            _itemOrder.Add(i);
        }

        _content.sizeDelta = new Vector2(_content.sizeDelta.x, _slotHeight * _itemSlot.Count);
        // -1 as the old index means there is nothing to clear, because SetEquipIcon ignores
        // out-of-range indices.
        SetEquipIcon(-1, GameDataManager.GetEquipmentIndex(equipmentType));
    }

    private GameObject CreateItemSlot(int index)
    {
        GameObject slot = new GameObject("ArmoryItem" + index);
        slot.transform.SetParent(_content, false);
        slot.AddComponent<Image>();
        // The lambda captures the slot's own index, so a click still reports the equipment index
        // after sorting moves the slot.
        slot.AddComponent<Button>().onClick.AddListener(() =>
        {
            BlacksmithUIController._sharedInstance.SetFocus(index);
        });

        Image iconImage = AddChild(slot, "IconImage").AddComponent<Image>();
        // Types without a case here get an icon Image with no sprite.
        switch (_equipmentType)
        {
            case PlayerCostumeController.EquipmentType.Weapon:
                iconImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_w" + index + "_0");
                break;
            case PlayerCostumeController.EquipmentType.Helm:
                iconImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_h_" + index);
                break;
            case PlayerCostumeController.EquipmentType.UpperArmor:
                iconImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_a_" + index);
                break;
            case PlayerCostumeController.EquipmentType.LowerArmor:
                iconImage.sprite = Resources.Load<Sprite>("UI/weapon/ico_b_" + index);
                break;
        }

        // Level 0 marks an item as not owned: LockedImage is shown and the level text reads "-".
        int level = GameDataManager.GetEquipmentLevel(_equipmentType, index);
        int rarity = (int)EquipmentInfoManager.GetSharedInstance().GetEquipmentRarity(_equipmentType, index);

        Text nameText = AddChild(slot, "NameText").AddComponent<Text>();
        nameText.text = LocalizationManager.GetSharedInstance().GetLocalizedString(EquipmentInfoManager.GetSharedInstance().GetEquipmentNameKey(_equipmentType, index));
        // The rarity enum value indexes _rarityColor, which holds five colours.
        nameText.color = Constants._rarityColor[rarity];

        Text levelText = AddChild(slot, "LevelText").AddComponent<Text>();
        levelText.text = level > 0 ? "Lv." + level : "-";

        AddChild(slot, "LockedImage").AddComponent<Image>().enabled = level == 0;
        AddChild(slot, "NewImage").AddComponent<Image>().enabled = GameDataManager.GetIsNewEquipment(_equipmentType, index);
        // EquipImage and FocusImage start hidden and are turned on later by SetEquipIcon and
        // SetFocus.
        AddChild(slot, "EquipImage").AddComponent<Image>().enabled = false;
        AddChild(slot, "FocusImage").AddComponent<Image>().enabled = false;

        return slot;
    }

    private GameObject AddChild(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    // 0: 기본 순서, 1: 공격력 순, 2: 체력 순, 3: 레벨 순
    public void Sorting(int sortingType)
    {
        // Sorts in descending order by the chosen value and breaks ties by ascending index. With
        // attacks 12, 20 and 20 for indices 0, 1 and 2, the order becomes 1, 2, 0. Type 0 or any
        // unknown type compares everything as equal and restores index order.
        _itemOrder.Sort((a, b) =>
        {
            int compare = 0;
            switch (sortingType)
            {
                case 1:
                    compare = GetStat(b, PlayerParameterController.StatType.Attack).CompareTo(GetStat(a, PlayerParameterController.StatType.Attack));
                    break;
                case 2:
                    compare = GetStat(b, PlayerParameterController.StatType.Health).CompareTo(GetStat(a, PlayerParameterController.StatType.Health));
                    break;
                case 3:
                    compare = GameDataManager.GetEquipmentLevel(_equipmentType, b).CompareTo(GameDataManager.GetEquipmentLevel(_equipmentType, a));
                    break;
            }
            return compare != 0 ? compare : a.CompareTo(b);
        });

        for (int i = 0; i < _itemOrder.Count; i++)
        {
            // Row i sits at y = -_slotHeight * i, so the third row (i = 2) is at -220.
            _itemSlot[_itemOrder[i]].GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -_slotHeight * i);
            // Detaching and reattaching moves the slot to the end of _content's children, so after
            // the loop the sibling order matches the display order.
            _itemSlot[_itemOrder[i]].transform.SetParent(null, false);
            _itemSlot[_itemOrder[i]].transform.SetParent(_content, false);
        }
    }

    private float GetStat(int index, PlayerParameterController.StatType statType)
    {
        int level = GameDataManager.GetEquipmentLevel(_equipmentType, index);
        // The stat is read at the item's current level, so the sort reflects upgrades.
        return EquipmentInfoManager.GetSharedInstance().GetEquipmentInfo(_equipmentType, index, level, statType);
    }

    public void SetFocus(int index)
    {
        for (int i = 0; i < _itemSlot.Count; i++)
        {
            // Only the slot whose index equals the argument shows focus; -1 or an out-of-range
            // index clears focus on every slot.
            _itemSlot[i].transform.Find("FocusImage").GetComponent<Image>().enabled = i == index;
            // The "new" marks of all slots are re-read from GameDataManager on each focus change.
            _itemSlot[i].transform.Find("NewImage").GetComponent<Image>().enabled = GameDataManager.GetIsNewEquipment(_equipmentType, i);
        }
    }

    public void SetEquipIcon(int oldEquippedIndex, int newEquippedIndex)
    {
        // Both indices are range-checked, so -1 is accepted for "none".
        if (oldEquippedIndex >= 0 && oldEquippedIndex < _itemSlot.Count)
        {
            _itemSlot[oldEquippedIndex].transform.Find("EquipImage").GetComponent<Image>().enabled = false;
        }
        if (newEquippedIndex >= 0 && newEquippedIndex < _itemSlot.Count)
        {
            _itemSlot[newEquippedIndex].transform.Find("EquipImage").GetComponent<Image>().enabled = true;
        }
    }
}
