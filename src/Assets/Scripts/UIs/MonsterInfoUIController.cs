/*
 * Fills a monster info panel, scaling the health bar's width by current over maximum HP and
 * writing the HP fraction, name and level into text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonsterInfoUIController : MonoBehaviour {
    [SerializeField]
    public Image _healthGaugeImage;

    [SerializeField]
    public Text _levelText;

    [SerializeField]
    public Text _nameText;

    [SerializeField]
    public Text _hpText;

    public void SetMonsterInfo(string name, int level, int maxHp, int hp) {
        float hpRatio = (float)hp / maxHp;
        // A full bar is 138 wide; 50 of 200 HP gives ratio 0.25, so width 34.5, height fixed at
        // 12.
        _healthGaugeImage.rectTransform.sizeDelta = new Vector2(138 * hpRatio, 12);
        _hpText.text = hp.ToString() + " / " + maxHp.ToString();
        _nameText.text = name;
        _levelText.text = level.ToString();
    }
}
