/*
 * Holds one market item slot's text and image fields; Start is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketItemSlotUIController : MonoBehaviour
{
    public Text _nameText;
    public Image _itemImage;
    public Text _scriptText;
    public Text _costText;
	// Use this for initialization
	void Start ()
	{
	
	}
}
