/*
 * Scores drifts of the Player-tagged Car and runs the drift HUD, reading the drifting flag that
 * this class itself never sets. While drifting, each step adds points scaled by drift angle and
 * combo, raises combo every 300 steps and refreshes a bonus message. When drifting stops,
 * drift-length achievements fire once. After a 150-step grace, the pending score is banked into
 * all_score and converted to cash saved in PlayerPrefs. The scoring panel fades with the grace
 * timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DriftScore : MonoBehaviour
{
    public Car car;
    public achievements Achievement;
    public int all_score;
    public int all_cash;
    public int temp_score;
    public int combo;
    /// <summary>
    /// Grace countdown, refilled to 3 while drifting; pending points are banked only when it
    /// reaches zero.
    /// </summary>
    float timer;
    float combo_timer;
    float drift_timer;
    public bool drifting;
    bool score_got;
    public CanvasGroup scoring;
    public Text now_score_text;
    public Text combo_text;
    public Text bonus_text;
    public Text cash_text;
    public RectTransform circle0;
    public RectTransform circle1;
    public RectTransform car_angle;
    public Text angle_text;
    Vector2 bonus_start_pos;
    
    
    /// <summary>
    /// SetBonus sets this to 2 and each step lowers it by 0.015, so a message fades over about 133
    /// steps.
    /// </summary>
    private float bonus_alpha = 0;

    void Start()
    {
        // This finds the Player Game Object using it's tag and then gets the Script Component
        car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
        // Starts at 1 so the score multiplier is never zero.
        combo = 1;
        bonus_start_pos = bonus_text.GetComponent<RectTransform>().anchoredPosition;
        cash_text.text = "Cash Earned: " + all_cash.ToString("F0") + "$";
    }

    void SetBonus(string info)
    {
        bonus_text.text = info;
        bonus_alpha = 2;
    }

    void FixedUpdate()
    {
        circle0.Rotate(0, 0, 3);
        circle1.Rotate(0, 0, -2);
        if (bonus_alpha > 0)
        {
            bonus_alpha -= 0.015f;
        }

        bonus_text.color = new Color(bonus_text.color.r, bonus_text.color.g, bonus_text.color.b, bonus_alpha);
        bonus_text.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(bonus_text.GetComponent<RectTransform>().anchoredPosition, bonus_start_pos, 0.1f);

        car_angle.localEulerAngles = new Vector3(0, 0, 90 + car.drift_angle);

        angle_text.text = Mathf.Abs(car.drift_angle).ToString("F0") + "'";

        if (!drifting)
        {

            // On the first step after a drift, drift_timer still holds that drift's length;
            // resetting it below makes these checks fire only once per drift.
            if (drift_timer >= 3)
            {
                SetBonus(drift_timer.ToString("F2") + " sec DRIFT!");
            }

            
            // These checks are independent, so a 10-second drift triggers both the 6 and the 10
            // second achievements.
            if (drift_timer >= 6) // 6 sec drift
            {
                Achievement.ShowNow("6 sec DRIFT");
            }
            if (drift_timer >= 10) // 10 sec drift
            {
                Achievement.ShowNow("10 sec DRIFT");
            }
            // Matches exact combo values only, so reaching 41 skips this achievement.
            if (combo == 40 && drift_timer > 0)
            {
                Achievement.ShowNow("UNREAL DRIFT");
            }

            if (combo == 100 && drift_timer > 0)
            {
                Achievement.ShowNow("x100 COMBO DRIFT");
            }



            drift_timer = 0;

            // A new drift within this grace resets timer without banking, so temp_score and combo
            // carry over and chain.
            if (timer > 0)
            {
                timer -= 0.02f;
            }

            else if (!score_got)
            {
                all_score += temp_score;
                // Integer division drops the remainder: a score of 1234 yields 24 cash. Cash
                // accumulates across sessions, while LastRacePrize holds this session's total.
                PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + (temp_score / 50));
                all_cash += (temp_score / 50);
                cash_text.text = "Cash Earned: " + all_cash.ToString("F0") + "$";
                PlayerPrefs.SetInt("LastRacePrize", all_cash);
                temp_score = 0;
                combo = 1;
                // Blocks banking on every following idle step until a new drift clears it.
                score_got = true;
            }
        }
        else
        {
            score_got = false;
            now_score_text.text = temp_score.ToString();
            combo_text.text = "x" + combo.ToString();
            timer = 3;

            drift_timer += 0.02f;

            // The cast truncates before multiplying by combo: 45 degrees gives 3 points times
            // combo, and anything under 15 degrees scores nothing.
            temp_score += (int)(6 * (Mathf.Abs(car.drift_angle) / 90)) * combo;
            // At 0.02 per step combo_timer reaches 6 after 300 steps, then combo rises by one.
            if (combo_timer < 6)
            {
                combo_timer += 0.02f;
            }
            else
            {
                combo += 1;
                combo_timer = 0;
            }

            // The checks run in ascending order, so the last SetBonus wins and shows the highest
            // tier reached; each call also keeps the text fully visible while drifting.
            if (combo >= 1)
            {
                SetBonus("DRIFT!");
            }

            if (combo >= 2)
            {
                SetBonus("COMBO DRIFT!");
            }

            if (combo >= 5)
            {
                SetBonus("NICE DRIFT!");
            }

            if (combo >= 10)
            {
                SetBonus("GREAT DRIFT!");
            }

            if (combo >= 15)
            {
                SetBonus("AWESOME DRIFT!!");
            }

            if (combo >= 20)
            {
                SetBonus("INSANE DRIFT!!");
            }

            if (combo >= 30)
            {
                SetBonus("LEGENDARY DRIFT!!!");
            }

            if (combo >= 40)
            {
                SetBonus("UNREAL DRIFT!!!!");
            }

            // Once a drift lasts 3 seconds, its length replaces the tier message.
            if (drift_timer >= 3)
            {
                SetBonus(drift_timer.ToString("F2") + " sec DRIFT!");
            }


        }

        // Eases toward 1 while drifting (timer is 3) and fades to 0 as the grace runs out.
        scoring.alpha = Mathf.Lerp(scoring.alpha, timer / 3, 0.15f);
    }
}
