using UnityEngine;
using UnityEngine.UI;

public class achievements : MonoBehaviour
{
    public CanvasGroup panel;
    public Text achievement_text;

    private float show_a = 0;

    public void ShowNow(string name)
    {
        achievement_text.text = name;
        show_a = 2;
    }

    void FixedUpdate()
    {
        if (show_a > 0)
        {
            show_a -= 0.015f;
        }

        panel.alpha = show_a;
        panel.gameObject.SetActive(show_a > 0);
    }
}
