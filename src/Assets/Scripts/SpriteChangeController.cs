/*
 * Swaps the sibling Image's sprite for one from an inspector-assigned array, optionally resizing
 * the Image to that sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;




[RequireComponent(typeof(Image))]
public class SpriteChangeController : MonoBehaviour {

    public Sprite[] _sprite;

    public void SetSprite(int index, bool isSetNativeSize = true)
    {
        GetComponent<Image>().sprite = _sprite[index];
        if (isSetNativeSize)
        {
            GetComponent<Image>().SetNativeSize();
        }
    }
}
