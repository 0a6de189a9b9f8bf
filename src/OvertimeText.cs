/*
 * Flashes an OVERTIME banner: hidden on start, then shown on request with scale and colour tweens.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class OvertimeText : MonoBehaviour {

    private TextMeshProUGUI overtimeText;

    // Start is called before the first frame update
    void Start() {
        overtimeText = GetComponent<TextMeshProUGUI>();
        overtimeText.DOColor(Color.clear, 0);
    }

    public void DisplayOvertimeText()
    {
        overtimeText.text = "OVERTIME";
        // Snaps to scale 8, shrinks to 1 while fading in, then after 2 seconds grows back and
        // fades out.
        overtimeText.transform.DOScale(8, 0);
        overtimeText.DOColor(Color.white, 0.25f);
        overtimeText.transform.DOScale(1, 0.5f);
        overtimeText.transform.DOScale(8, 0.25f).SetDelay(2);
        overtimeText.DOColor(Color.clear, 0.25f).SetDelay(2);
    }
}
