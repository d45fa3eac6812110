using UnityEngine;
using UnityEngine.UI;

public class achievements : MonoBehaviour
{
    public CanvasGroup panel;
    public Text achievement_text;

    private float show_alpha = 0;

    public void ShowNow(string name)
    {
        achievement_text.text = name;
        show_alpha = 2;
    }

    void FixedUpdate()
    {
        if (show_alpha > 0)
        {
            show_alpha -= 0.015f;
        }

        panel.alpha = show_alpha;
        panel.gameObject.SetActive(show_alpha > 0);
    }
}
