/*
 * Holds a single slot item index, which defaults to zero.
 */
using UnityEngine;

class SlotInfo
{
    public int _slotItemIndex = 0;
}
