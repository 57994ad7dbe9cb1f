/*
 * One ticker entry. It sets the strain text and the percent with a % suffix, so 12 shows as "12%".
 * A true up shows the green arrow and false the red one. A null up hides the arrow layout and
 * clears its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsTickerBlockPresenter : MonoBehaviour
{
    [SerializeField] private UILabelPresenter _strain;
    [SerializeField] private GameObject _arrowLayout;
    [SerializeField] private Image _arrow;
    [SerializeField] private UILabelPresenter _percent;
    [SerializeField] private Sprite _greenSprite;
    [SerializeField] private Sprite _redSprite;

    public void Show(string strain, int percent, string strainName, bool? up)
    {
        _strain.SetText(strain);
        _percent.SetText(percent + "%");

        if (up != null)
        {
            _arrowLayout.SetActive(true);
            _arrow.sprite = up.Value ? _greenSprite : _redSprite;
        }
        else
        {
            _arrowLayout.SetActive(false);
            _arrow.sprite = null;
        }
    }

}
