/*
 * Stores equipment stats read from two XML text assets in one flat string dictionary, and answers
 * lookups for stat values, name keys and rarities. The load methods turn each child element of
 * every item into a key made of the equipment type name, the item index and the element name, so
 * "Weapon" + 3 + "ATTACK_0" becomes "Weapon3ATTACK_0". Lookups read that dictionary directly, so
 * the matching load method must run before them. ResetEquipmentData empties the dictionary so
 * loading can run again. One shared instance is reached through GetSharedInstance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class EquipmentInfoManager : MonoBehaviour
{

    /// <summary>
    /// Common is an alias with the same value as Normal, so the two compare equal and a rarity
    /// lookup can never return Common as a separate value.
    /// </summary>
    public enum Rarity{
        Normal,
        Uncommon,
        Magic,
        Unique,
        Legendary,
        Common = Normal,
    }

    private static EquipmentInfoManager _sharedInstance;

    /// <summary>
    /// Values are stored as raw inner text and are parsed to float or matched to a rarity only when
    /// looked up.
    /// </summary>
    private Dictionary<string,string> _equipmentDataDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Each flag is set true only after its load finishes without an exception, and
    /// ResetEquipmentData clears both.
    /// </summary>
    public bool _isWeaponLoad;
    public bool _isArmorLoad;

    /// <summary>
    /// The first call creates the component on a new GameObject that DontDestroyOnLoad keeps across
    /// scene loads, and later calls return that same component.
    /// </summary>
    public static EquipmentInfoManager GetSharedInstance()
    {
        if( _sharedInstance == null )
        {
            GameObject go = new GameObject( "EquipmentInfoManager" );
            _sharedInstance = go.AddComponent<EquipmentInfoManager>();
            DontDestroyOnLoad( go );
        }

        return _sharedInstance;
    }

    /// <summary>
    /// Reads the text asset at Resources path EquipmentXML/weapon, so the asset must exist there
    /// before the cast and the .text access can succeed.
    /// </summary>
    public string LoadWeaponFile()
    {
        TextAsset loadAsset = (TextAsset)Resources.Load("EquipmentXML/weapon");
        return loadAsset.text;
    }

    public string LoadArmorFile()
    {
        TextAsset loadAsset = (TextAsset)Resources.Load("EquipmentXML/armor");
        return loadAsset.text;
    }

    /// <summary>
    /// Returns true when the first document's VER number is at least the second's, using the Weapon
    /// or Armor root chosen by isWeapon. A first document with no VER node counts as version 0, so
    /// 0 against 2 gives false. The second document's VER text is parsed directly and must be
    /// present.
    /// </summary>
    bool CheckVersion(string xmlStr0, string xmlStr1, bool isWeapon)
    {
        XmlDocument xmlDoc0 = new XmlDocument();
        xmlDoc0.LoadXml(xmlStr0);

        XmlDocument xmlDoc1 = new XmlDocument();
        xmlDoc1.LoadXml(xmlStr1);

        XmlNode versionNode0 = xmlDoc0.SelectSingleNode(isWeapon? "Weapon/VERSION/VER" : "Armor/VERSION/VER");
        int version0 = 0;
        if(versionNode0 == null)
        {
            version0 = 0;
        }
        else
        {
            version0 = int.Parse(versionNode0.InnerText);
        }

        XmlNode versionNode1 = xmlDoc1.SelectSingleNode(isWeapon? "Weapon/VERSION/VER" : "Armor/VERSION/VER");
        int version1 = int.Parse(versionNode1.InnerText);
        Debug.Log("Version Compare : "+ version0 + "  " + version1);

        if(version0 >= version1)
        {
            return true;
        }

        return false;
    }
    

    public void LoadWeaponFileFromAsset()
    {
        string xmlFile = LoadWeaponFile();

        XmlDocument loadXml = new XmlDocument();
        loadXml.LoadXml( xmlFile );

        // The weapon XML must contain every element W0 through Wn-1, where n is the configured
        // count for the Weapon type.
        for( int i=0; i<Constants._equipmentCount[(int)(PlayerCostumeController.EquipmentType.Weapon)]; i++ )
        {
            XmlNode statNode = loadXml.SelectSingleNode( "Weapon/W" + i );
            foreach( XmlNode itemNode in statNode.ChildNodes )
            {
                // Dictionary.Add throws on a repeated key. So loading twice without
                // ResetEquipmentData, or a repeated child element name, stops the load with an
                // exception and leaves the flag unset.
                _equipmentDataDictionary.Add(PlayerCostumeController.EquipmentType.Weapon.ToString()+i+itemNode.LocalName, itemNode.InnerText);
            }
        }

        _isWeaponLoad = true;
    }

    public void LoadArmorFileFromAsset()
    {
        string xmlFile = LoadArmorFile();

        XmlDocument loadXml = new XmlDocument();
        loadXml.LoadXml( xmlFile );

        // Helm, upper armor and lower armor all come from the one armor file, under element
        // prefixes H, A and B. Each has its own count and puts its own type name in the key.
        for( int i=0; i<Constants._equipmentCount[(int)(PlayerCostumeController.EquipmentType.Helm)]; i++ )
        {
            XmlNode statNode = loadXml.SelectSingleNode( "Armor/H" + i );
            foreach( XmlNode itemNode in statNode.ChildNodes )
            {
                _equipmentDataDictionary.Add(PlayerCostumeController.EquipmentType.Helm.ToString()+i+itemNode.LocalName, itemNode.InnerText);
            }
        }
        for( int i=0; i<Constants._equipmentCount[(int)(PlayerCostumeController.EquipmentType.UpperArmor)]; i++ )
        {
            XmlNode statNode = loadXml.SelectSingleNode( "Armor/A" + i );
            foreach( XmlNode itemNode in statNode.ChildNodes )
            {
                _equipmentDataDictionary.Add( PlayerCostumeController.EquipmentType.UpperArmor.ToString()+i+itemNode.LocalName, itemNode.InnerText);
            }
        }
        for( int i=0; i<Constants._equipmentCount[(int)(PlayerCostumeController.EquipmentType.LowerArmor)]; i++ )
        {
            XmlNode statNode = loadXml.SelectSingleNode( "Armor/B" + i );
            foreach( XmlNode itemNode in statNode.ChildNodes )
            {
                _equipmentDataDictionary.Add( PlayerCostumeController.EquipmentType.LowerArmor.ToString()+i+itemNode.LocalName, itemNode.InnerText);
            }
        }

        _isArmorLoad = true;
    }

    /// <summary>
    /// Clears both flags and every entry so the load methods can fill the dictionary again without
    /// duplicate-key exceptions.
    /// </summary>
    public void ResetEquipmentData()
    {
        _isArmorLoad = false;
        _isWeaponLoad = false;
        _equipmentDataDictionary.Clear();
    }

    /// <summary>
    /// Maps the stat to its XML element prefix and reads level N from the entry with suffix "_" +
    /// (N-1). A stat with no case here keeps an empty prefix.
    /// </summary>
    public float GetEquipmentInfo(PlayerCostumeController.EquipmentType equipmentType, int equipmentIndex, int equipmentLevel, PlayerParameterController.StatType statType)
    {
        string statString = string.Empty;

        switch (statType)
        {
            case PlayerParameterController.StatType.Health:
                statString = "HP";
                break;
            case PlayerParameterController.StatType.Attack:
                statString = "ATTACK";
                break;
            case PlayerParameterController.StatType.Fatality:
                statString = "FATAL";
                break;
            case PlayerParameterController.StatType.HpStolen:
                statString = "LIFEDRAIN";
                break;
            case PlayerParameterController.StatType.HealthRegen:
                statString = "HP_REGEN";
                break;
            case PlayerParameterController.StatType.GoldBoost:
                statString = "GOLD_CHANCE";
                break;
            case PlayerParameterController.StatType.XpBoost:
                statString = "ADD_EXP";
                break;
            case PlayerParameterController.StatType.AdditionalHealth:
                statString = "ADD_HP";
                break;
            case PlayerParameterController.StatType.AdditionalAttack:
                statString = "ADD_ATTACK";
                break;
            case PlayerParameterController.StatType.GetChance:
                statString = "GET_CHANCE";
                break;
        }

        // The tables hold ten levels for ordinary stats and eleven for GetChance, so higher levels
        // clamp to the last row. Weapon attack and non-weapon health instead keep growing past
        // level 10: weapon attack at level 13 is the "_9" value plus (13 - 10) * 10 = 30.
        if( statType != PlayerParameterController.StatType.GetChance )
        {
            if( equipmentLevel > 10 )
            {
                if( equipmentType == PlayerCostumeController.EquipmentType.Weapon )
                {
                    if( statType == PlayerParameterController.StatType.Attack )
                    {
                        float weaponLevelTenValue = 0;
                        weaponLevelTenValue = float.Parse(_equipmentDataDictionary[equipmentType.ToString()+equipmentIndex+statString+"_"+9]);
                        return (weaponLevelTenValue + (equipmentLevel - 10) * 10);
                    }
                }
                else if( statType == PlayerParameterController.StatType.Health)
                {
                    // For any type other than Weapon, health past level 10 grows by 10 per level
                    // in the same way as weapon attack.
                    float armorLevelTenValue = 0;
                    armorLevelTenValue = float.Parse(_equipmentDataDictionary[equipmentType.ToString()+equipmentIndex+statString+"_"+9]);
                    return (armorLevelTenValue + (equipmentLevel - 10) * 10);
                }

                // All other stats above level 10 clamp to level 10 and read suffix "_9".
                equipmentLevel = 10;
            }
        }
        else if( equipmentLevel > 11 )
        {
            equipmentLevel = 11;
        }
                
        // Level 0 and level 1 both read suffix "_0". The key must exist, or the indexer throws
        // KeyNotFoundException.
        float value = float.Parse(_equipmentDataDictionary[equipmentType.ToString()+equipmentIndex+statString+"_"+(equipmentLevel == 0 ? 0 : equipmentLevel -1)]);

        return value;
    }

    public string GetEquipmentNameKey(PlayerCostumeController.EquipmentType equipmentType, int equipmentIndex)
    {
        // Returns the raw text of the item's NAME element, so the item's type must have been
        // loaded first.
        return _equipmentDataDictionary[equipmentType.ToString()+equipmentIndex+"NAME"];
    }

    public EquipmentInfoManager.Rarity GetEquipmentRarity(PlayerCostumeController.EquipmentType equipmentType, int equipmentIndex)
    {
        string rarityString = string.Empty;
        rarityString = _equipmentDataDictionary[equipmentType.ToString()+equipmentIndex+"RARITY"];

        // The match is case-sensitive, so any other text, including lower case, falls back to
        // Normal.
        switch(rarityString)
        {
            case "NORMAL":
                return Rarity.Normal;
            case "UNCOMMON":
                return Rarity.Uncommon;
            case "MAGIC":
                return Rarity.Magic;
            case "UNIQUE":
                return Rarity.Unique;
            case "LEGENDARY":
                return Rarity.Legendary;
        }

        return Rarity.Normal;
    }
}
