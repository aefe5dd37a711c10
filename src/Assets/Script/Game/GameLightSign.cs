/*
 * Drives a signal-light indicator made of child objects "0" to "3" under a "sign" child, switching
 * them on and off through coroutines. Start caches the "sign" object in a static field that every
 * other method uses, so none of them work before Start has run. Short one-shot blinks come from
 * SignTime, which Send, the repeating loops and the Sign_* methods start per child. Steady
 * lighting comes from Time_Sign_* coroutines that force a child on each frame for a given time.
 * Flags record which lamps are held (lang_*) or flashing (flash_*), and the Sign_* methods read
 * them so a lamp already in use is not blinked again.
 */
using UnityEngine;
using System.Collections;

using System.Xml.Serialization;//使用系列化

using UnityEngine.SceneManagement;
using UnityEngine.UI;//使用UI
using System.Xml;

public class GameLightSign : MonoBehaviour
{

    /// <summary>
    /// Set in Start; being static, it is shared by all instances of this component and holds
    /// whichever "sign" object was cached last.
    /// </summary>
    private static GameObject UI = null;

    /// <summary>
    /// Set while a Time_Sign_* coroutine is running: 1_0_0 for child "1", 0_1_0 for child "2",
    /// 0_0_1 for the repeatedly blinking child "3".
    /// </summary>
    private bool lang_1_0_0 = false;
    private bool lang_0_1_0 = false;
    private bool lang_0_0_1 = false;

    /// <summary>
    /// Set while a Flash_* timer keeps child "1" or "2" blinking back to back.
    /// </summary>
    private bool flash_1_0_0 = false;
    private bool flash_0_1_0 = false;

    /// <summary>
    /// Step for SignTime in hundredths of a second: 5 means the lamp turns on at 0.05 s and off at
    /// 0.10 s.
    /// </summary>
    private float time_num = 5;


    void Start()
    {
        UI = transform.gameObject.transform.Find("sign").gameObject;
    }
    void Update()
    {
       
    }

    public void Sign_Yellow()
    {      
    }
    public void Sign_Red()
    {
    }
    public void Sign_Shake()
    {
    }
    public void Sign_Control(bool active)
    {
        // Same child as UI's "1", reached by path from this object rather than through the cached
        // field.
        this.transform.Find("sign/1").gameObject.SetActive(active);
    }

    public void SlowFlash_Star()
    {
        // Started by name so that SlowFlash_Stop can stop it with StopCoroutine(string).
        StartCoroutine("SlowFlash_Ani");
    }
    public void SlowFlash_Stop()
    {
        StopCoroutine("SlowFlash_Ani");
        // Restores full opacity, since stopping mid-fade would leave the images partly transparent
        // for the next start, then hides them.
        UI.transform.Find("0").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        UI.transform.Find("1").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        UI.transform.Find("2").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        UI.transform.Find("0").gameObject.SetActive(false);
        UI.transform.Find("1").gameObject.SetActive(false);
        UI.transform.Find("2").gameObject.SetActive(false);
    }
    IEnumerator SlowFlash_Ani()
    {
        UI.transform.Find("0").gameObject.SetActive(true);
        UI.transform.Find("1").gameObject.SetActive(true);
        UI.transform.Find("2").gameObject.SetActive(true);
        Image img_0 = UI.transform.Find("0").GetComponent<Image>();
        Image img_1 = UI.transform.Find("1").GetComponent<Image>();
        Image img_2 = UI.transform.Find("2").GetComponent<Image>();
        Debug.LogError(img_1.color);
        while (true)
        {
            // Re-enables "1" and "2" each cycle in case other blink coroutines switched them off.
            if (!UI.transform.Find("1").gameObject.active)
                UI.transform.Find("1").gameObject.SetActive(true);
            if (!UI.transform.Find("2").gameObject.active)
                UI.transform.Find("2").gameObject.SetActive(true);
            // Fades all three by 0.03 alpha per frame, using only img_1 as the gauge; from alpha 1
            // this takes 34 frames to reach zero or just below, then 34 more to climb back, so the
            // cycle length depends on frame rate.
            while (img_1.color.a > 0)
            {
                img_0.color = new Color(img_0.color.r, img_0.color.g, img_0.color.b, img_0.color.a - 0.03f);
                img_1.color = new Color(img_1.color.r, img_1.color.g, img_1.color.b, img_1.color.a - 0.03f);
                img_2.color = new Color(img_2.color.r, img_2.color.g, img_2.color.b, img_2.color.a - 0.03f);
                yield return 0;
            }
            while (img_1.color.a < 1)
            {
                img_0.color = new Color(img_0.color.r, img_0.color.g, img_0.color.b, img_0.color.a + 0.03f);
                img_1.color = new Color(img_1.color.r, img_1.color.g, img_1.color.b, img_1.color.a + 0.03f);
                img_2.color = new Color(img_2.color.r, img_2.color.g, img_2.color.b, img_2.color.a + 0.03f);
                yield return 0;
            }
            yield return 0;
        }
    }


    public void FastFlash()
    {
        StartCoroutine("FastFlash_Ani");
    }
    public void FastFlash_Stop()
    {
        StopCoroutine("FastFlash_Ani");
        UI.transform.Find("1").gameObject.SetActive(false);
        UI.transform.Find("2").gameObject.SetActive(false);
    }
    IEnumerator FastFlash_Ani()
    {
        // Starts a blink of "1" and waits for a blink of "2"; both take the same time, so the two
        // lamps blink together back to back, about every 0.1 s.
        while (true)
        {
            StartCoroutine(SignTime("1"));
            yield return StartCoroutine(SignTime("2"));
        }
    }


    public void HoldFlash()
    {
        StartCoroutine("HoldFlash_Ani");
    }
    public void HoldFlash_Stop()
    {
        StopCoroutine("HoldFlash_Ani");
        UI.transform.Find("1").gameObject.SetActive(false);
        UI.transform.Find("2").gameObject.SetActive(false);
    }
    IEnumerator HoldFlash_Ani()
    {
        while (true)
        {
            // Forces both lamps on every frame, undoing any blink that turns them off, until
            // HoldFlash_Stop stops it by name.
            if (!UI.transform.Find("1").gameObject.active)
                UI.transform.Find("1").gameObject.SetActive(true);
            if (!UI.transform.Find("2").gameObject.active)
                UI.transform.Find("2").gameObject.SetActive(true);
            yield return 0;
        }
    }


    public void Sign_Star()
    {
        StartCoroutine("FlashLang");
    }


    //接近路口灯标
    IEnumerator FlashLang()
    {
        while (true)
        {
            // Repeats single blinks of "0" back to back until Sign_Over stops it by name.
            yield return StartCoroutine(SignTime("0"));
        }
    }

    public void Sign_Over()
    {
        StopCoroutine("FlashLang");
    }


    //向左转
    public void Sign_1_0_0()
    {
        // The one-shot blink is skipped when this lamp is already held on or flashing.
        if (!lang_1_0_0 && !flash_1_0_0)
            Send(1, 0, 0);
    }
    //向右转
    public void Sign_0_1_0()
    {
        if (!lang_0_1_0 && !flash_0_1_0)
            Send(0, 1, 0);
    }
    //向右调头
    public void Sign_0_1_1()
    {
        // Right U-turn uses "2" and "3": if neither is held, both blink, or only "3" if "2" is
        // flashing; if only "2" is held, just "3" blinks; if only "3" is held and "2" isn't
        // flashing, just "2" blinks; if both are held nothing happens.
        if (!lang_0_1_0 && !lang_0_0_1)
        {
            if (!flash_0_1_0)
                Send(0, 1, 1);
            else if (flash_0_1_0)
                Send(0, 0, 1);
        }
        else if (lang_0_1_0 && !lang_0_0_1)
        {
            Send(0, 0, 1);
        }
        else if (!lang_0_1_0 && lang_0_0_1 && !flash_0_1_0)
        {
            Send(0, 1, 0);
        }
    }
    //向左调头
    public void Sign_1_0_1()
    {
        // Mirror of Sign_0_1_1, using lamp "1" with "3".
        if (!lang_1_0_0 && !lang_0_0_1)
        {
            if (!flash_1_0_0)
                Send(1, 0, 1);
            else if (flash_1_0_0)
                Send(0, 0, 1);
        }
        else if (lang_1_0_0 && !lang_0_0_1)
        {
            Send(0, 0, 1);
        }
        else if (!lang_1_0_0 && lang_0_0_1 && !flash_1_0_0)
        {
            Send(1, 0, 0);
        }
    }
    //左右转
    public void Sign_1_1_0()
    {
        // Blinks whichever of "1" and "2" is neither held nor flashing; e.g. with "1" flashing and
        // "2" idle only Send(0, 1, 0) runs. If both are held, or both flash, nothing is sent.
        if (!lang_1_0_0 && !lang_0_1_0)
        {
            if (!flash_1_0_0 && !flash_0_1_0)
            {
                Send(1, 1, 0);
            }
            else if (flash_1_0_0 && !flash_0_1_0)
            {
                Send(0, 1, 0);
            }
            else if (!flash_1_0_0 && flash_0_1_0)
            {
                Send(1, 0, 0);
            }
        }
        else if (lang_0_1_0 && !lang_1_0_0)
        {
            if(!flash_1_0_0)
                Send(1, 0, 0);
        }
        else if (!lang_0_1_0 && lang_1_0_0 && !flash_0_1_0)
        {
            Send(0, 1, 0);
        }
    }
    //左右转灯标闪烁
    public void FlashSign_1_1_0(float time)
    {
        // Starts or restarts the timed flash for each lamp that isn't held on; restarting resets
        // the timer so the flash lasts time seconds from this call.
        if (!lang_1_0_0 && !lang_0_1_0)
        {
            if (flash_1_0_0)
            {
                StopCoroutine("Flash_1_0_0");
                StartCoroutine("Flash_1_0_0", time);
            }
            else
                StartCoroutine("Flash_1_0_0", time);
            if (flash_0_1_0)
            {
                StopCoroutine("Flash_0_1_0");
                StartCoroutine("Flash_0_1_0", time);
            }
            else
                StartCoroutine("Flash_0_1_0", time);

        }
        else if (lang_0_1_0 && !lang_1_0_0)
        {
            if(flash_1_0_0){
                StopCoroutine("Flash_1_0_0");
                StartCoroutine("Flash_1_0_0", time);
            }
            else
                StartCoroutine("Flash_1_0_0", time);
        }
        else if (lang_1_0_0 && !lang_0_1_0)
        {
            if (flash_0_1_0)
            {
                StopCoroutine("Flash_0_1_0");
                StartCoroutine("Flash_0_1_0", time);
            }
            else
                StartCoroutine("Flash_0_1_0", time);
        }
    }


    IEnumerator Flash_1_0_0(float time)
    {
        // The flag drives FlashLang_1_0_0's loop; clearing it after time seconds ends that loop
        // once its current blink finishes, about 0.1 s later.
        flash_1_0_0 = true;
        StartCoroutine("FlashLang_1_0_0");
        yield return new WaitForSeconds(time);
        flash_1_0_0 = false;
    }
    IEnumerator Flash_0_1_0(float time)
    {
        flash_0_1_0 = true;
        StartCoroutine("FlashLang_0_1_0");
        yield return new WaitForSeconds(time);
        flash_0_1_0 = false;
    }
    IEnumerator FlashLang_1_0_0()
    {
        // Back-to-back blinks of "1", one about every 0.1 s, for as long as flash_1_0_0 stays set.
        while (flash_1_0_0)
        {
            yield return StartCoroutine(SignTime("1"));
        }
    }
    IEnumerator FlashLang_0_1_0()
    {
        while (flash_0_1_0)
        {
            yield return StartCoroutine(SignTime("2"));
        }
    }
    //向右转灯标点亮
    public void LangSign_0_1_0(float time)
    {
        // Steady lighting overrides flashing: the flash timer is stopped and its flag cleared, so
        // the blink loop ends after its current blink.
        if (flash_0_1_0)
        {
            StopCoroutine("Flash_0_1_0");
            flash_0_1_0 = false;
        }
        // Stopping first makes a second call restart the hold for time seconds from now instead of
        // running two holds.
        StopCoroutine("Time_Sign_0_1_0");
        StartCoroutine("Time_Sign_0_1_0", time);
    }
    IEnumerator Time_Sign_0_1_0(float time)
    {
        // While set, the Sign_* and FlashSign_* methods leave "2" alone.
        lang_0_1_0 = true;
        UI.transform.Find("2").gameObject.SetActive(true);
        float _time = 0f;
        while (_time < time)
        {
            _time += Time.deltaTime;
            // Re-activated every frame, so a blink still running that switches "2" off is undone
            // on the next frame.
            UI.transform.Find("2").gameObject.SetActive(true);
            yield return 0;
        }
        lang_0_1_0 = false;
        UI.transform.Find("2").gameObject.SetActive(false);
    }

    //向左转灯标点亮
    public void LangSign_1_0_0(float time)
    {
        // Same handling as LangSign_0_1_0, for the left lamp "1".
        if (flash_1_0_0)
        {
            StopCoroutine("Flash_1_0_0");
            flash_1_0_0 = false;
        }
        StopCoroutine("Time_Sign_1_0_0");
        StartCoroutine("Time_Sign_1_0_0", time);
    }
    IEnumerator Time_Sign_1_0_0(float time)
    {
        lang_1_0_0 = true;
        UI.transform.Find("1").gameObject.SetActive(true);
        float _time = 0f;
        while (_time < time)
        {
            _time += Time.deltaTime;
            UI.transform.Find("1").gameObject.SetActive(true);
            yield return 0;
        }
        lang_1_0_0 = false;
        UI.transform.Find("1").gameObject.SetActive(false);
    }

    //左右转灯标点亮
    public void LangSign_1_1_0(float time)
    {
        // Clears both flashes, then restarts the two single-lamp holds rather than
        // Time_Sign_1_1_0, so each lamp's lang flag ends on its own timer.
        if (flash_1_0_0)
        {
            StopCoroutine("Flash_1_0_0");
            flash_1_0_0 = false;
        }
        if (flash_0_1_0)
        {
            StopCoroutine("Flash_0_1_0");
            flash_0_1_0 = false;
        }
        StopCoroutine("Time_Sign_0_1_0");
        StopCoroutine("Time_Sign_1_0_0");
        StartCoroutine("Time_Sign_0_1_0", time);
        StartCoroutine("Time_Sign_1_0_0", time);
    }
    /// <summary>
    /// Holds "1" and "2" together for time seconds after waiting one frame.
    /// </summary>
    IEnumerator Time_Sign_1_1_0(float time)
    {
        yield return 0;
        lang_1_0_0 = true;
        lang_0_1_0 = true;
        UI.transform.Find("1").gameObject.SetActive(true);
        UI.transform.Find("2").gameObject.SetActive(true);
        float _time = 0f;
        while (_time < time)
        {
            _time += Time.deltaTime;
            UI.transform.Find("1").gameObject.SetActive(true);
            UI.transform.Find("2").gameObject.SetActive(true);
            yield return 0;
        }
        lang_1_0_0 = false;
        lang_0_1_0 = false;
        UI.transform.Find("1").gameObject.SetActive(false);
        UI.transform.Find("2").gameObject.SetActive(false);
    }

    //掉头灯标点亮
    public void LangSign_0_1_1(float time)
    {
        // Holds "2" steady while "3" blinks repeatedly, both for time seconds.
        if (flash_0_1_0)
        {
            StopCoroutine("Flash_0_1_0");
            flash_0_1_0 = false;
        }
        StopCoroutine("Time_Sign_0_1_0");
        StopCoroutine("Time_Sign_0_0_1");
        StartCoroutine("Time_Sign_0_1_0", time);
        StartCoroutine("Time_Sign_0_0_1", time);
    }
    IEnumerator Time_Sign_0_1_1(float time)
    {
        lang_0_1_0 = true;
        lang_0_0_1 = true;
        UI.transform.Find("2").gameObject.SetActive(true);
        float _time = 0f;
        while (_time < time)
        {
            _time += Time.deltaTime;
            UI.transform.Find("2").gameObject.SetActive(true);
            yield return 0;
        }
        lang_0_1_0 = false;
        lang_0_0_1 = true;
        UI.transform.Find("2").gameObject.SetActive(false);
    }

    IEnumerator Time_Sign_0_0_1(float time)
    {
        // Unlike the other holds, "3" is not kept on: the flag only keeps Lang_0_0_1 blinking it
        // until time seconds pass.
        lang_0_0_1 = true;
        StartCoroutine(Lang_0_0_1());
        yield return new WaitForSeconds(time);
        lang_0_0_1 = false;
    }
    IEnumerator Lang_0_0_1()
    {
        while (lang_0_0_1)
        {
            yield return StartCoroutine(SignTime("3"));
        }
    }



    /// <summary>
    /// Each nonzero argument starts one independent blink, so Send(1, 0, 1) blinks "1" and "3" in
    /// the same frames.
    /// </summary>
    public void Send(int sign_1 = 0, int sign_2 = 0, int sign_3 = 0)
    {
        if(sign_1 != 0)
            StartCoroutine(SignTime("1"));
        if(sign_2 != 0)
            StartCoroutine(SignTime("2"));
        if(sign_3 != 0)
            StartCoroutine(SignTime("3"));
    }   

    /// <summary>
    /// Turns the named child on and then off once, counting elapsed time in hundredths of a second
    /// against multiples of time_num.
    /// </summary>
    IEnumerator SignTime(string name)
    {
        GameObject go = UI.transform.Find(name).gameObject;
        float time = 0;
        int temp_1 = 1;
        while (time < 1)
        {
            time += Time.deltaTime;
            // E.g. with 0.03 s frames, temp is 3, then 6 (reaches 5, so on), 9, then 12 (reaches
            // 10, so off); a long frame crossing both steps only turns it on, and the next frame
            // turns it off.
            int temp = (int)(time*100);
            if (temp >= time_num * temp_1)
            {
                if (temp_1 == 1)
                    go.SetActive(true);
                else if (temp_1 == 2)
                {
                    go.SetActive(false);
                    // Setting time to 1 leaves the loop right after switching off, so a blink that
                    // runs to its end leaves the lamp off.
                    time = 1;
                }
                temp_1 += 1;
            }
            yield return 0;
        }
    }
}
