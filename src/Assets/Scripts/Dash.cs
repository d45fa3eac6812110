/*
 * Drives the dashboard UI each physics step from the Player-tagged Car: speed, throttle bar, rev
 * needle, gear, boost gauge and a running clock. The rev needle follows the pitch of the car's
 * engine sound, and the boost gauge follows turbo sound volume. Start must find the car before
 * FixedUpdate reads it. The clock only advances while Started is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Dash : MonoBehaviour
{
    public Car car;
    public Text speed;
    public Text power;
    public Text gear;
    public RectTransform power_band;
    public RectTransform rpm_arrow;
    public RectTransform boost_bar;
    public float max_boost;
    public float rpm;
    public float bounce;

    public Text totaltime_text;
    public float totaltime_min;
    public float totaltime_sec;
    public float totaltime_milisec;

    public bool Started;

    void Start()
    {
        // This finds the Player Game Object using it's tag and then gets the Script Component
        car = GameObject.FindGameObjectWithTag("Player").GetComponent<Car>();
        max_boost = car.turbo_bar;
    }

    void FixedUpdate()
    {
        // For example, a Speed of 50 shows as 70.
        speed.text = (car.Speed*1.4f).ToString("F0");
        power_band.sizeDelta = new Vector2(power_band.sizeDelta.x, Mathf.Lerp(power_band.sizeDelta.y, 2 + car.ThrottleValue * 29, 0.15f));

        // Eases 15% of the way toward the engine pitch each step; the needle angle is 114 -
        // rpm*160, so a pitch of 1 points at -46 degrees.
        rpm = Mathf.Lerp(rpm, car.RevEngineSound.pitch, 0.15f);
        rpm_arrow.localEulerAngles = new Vector3(0, 0, 114 - rpm * 160);

        if (car.gear > 0)
        {
            gear.text = car.gear.ToString();
        }
        else if (car.gear < 0)
        {
            gear.text = "R";
        }
        else
        {
            gear.text = "N";
        }

        max_boost = car.turbo_bar;

        float turbo_level = car.TurboSound.volume*3;

        // Caps the level at 1, so any turbo volume above about 0.33 reads as full.
        if (turbo_level > 1)
        { turbo_level = 1; }

        boost_bar.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(boost_bar.localEulerAngles.z, 270 - Mathf.Clamp(turbo_level / (1 + car.turbo_bar / 3), 0, car.turbo_bar / 2) * 270  - 90 * car.ThrottleValue, 0.3f));

        if (Started)
        {
            // The fraction grows 0.02 per step, so a second rolls over after 50 steps, and 59
            // seconds roll into a minute.
            if (totaltime_milisec < 1)
            {
                totaltime_milisec += 0.02f;
            }
            else
            {
                if (totaltime_sec < 59)
                {
                    totaltime_sec += 1;
                }
                else
                {
                    totaltime_min += 1;
                    totaltime_sec = 0;
                }
                totaltime_milisec = 0;
            }
        }

        // Seconds of 9 or less get a leading zero, and minutes below 10 get one too; the fraction
        // shows as 10 + milisec*50, so 0.5 displays as 35.
        if (totaltime_sec > 9)
        {
            totaltime_text.text = totaltime_min.ToString("00") + ":" + totaltime_sec.ToString("F0") + ":" + (10 + totaltime_milisec * 50).ToString("F0");
        }

        else
        {
            if (totaltime_min > 9)
            {
                totaltime_text.text = totaltime_min.ToString("F0") + ":0" + totaltime_sec.ToString("F0") + ":" + (10 + totaltime_milisec * 50).ToString("F0");
            }
            else
            {
                totaltime_text.text = "0" + totaltime_min.ToString("F0") + ":0" + totaltime_sec.ToString("F0") + ":" + (10 + totaltime_milisec * 50).ToString("F0");
            }
        }
    }
}
