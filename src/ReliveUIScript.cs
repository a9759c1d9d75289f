/*
 * Runs the revive panel's 5-second countdown, shown in TimeText. When the countdown ends, the
 * panel hides itself and raises TimeDownEvent. Either button first stops the countdown, then hides
 * the panel and raises its own event, so TimeDownEvent does not follow a click.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ReliveUIScript : MonoBehaviour
{
    public Text TimeText;

    public UnityEvent GiveUpButtonEvent = new UnityEvent();
    public UnityEvent ContinueButtonEvent = new UnityEvent();
    public UnityEvent TimeDownEvent = new UnityEvent();

    private int countDownSeconds = 5;

    public void TimeCountDown()
    {
        StartCoroutine(countDown());
    }

    IEnumerator countDown()
    {
        // Shows 5, 4, 3, 2 and 1, each for one second, so the panel closes about 5 s after
        // TimeCountDown.
        for (int i = countDownSeconds; i > 0; i--)
        {
            TimeText.text = i.ToString();
            yield return new WaitForSeconds(1);
        }
        gameObject.SetActive(false);
        TimeDownEvent.Invoke();
    }

    public void ContinueButtonClick()
    {
        hide();
        ContinueButtonEvent.Invoke();
    }

    public void GiveUpButtonClick()
    {
        hide();
        GiveUpButtonEvent.Invoke();
    }

    private void hide()
    {
        // Stops the countdown so it cannot later raise TimeDownEvent after a button choice.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    private static ReliveUIScript instance;

    public static ReliveUIScript GetInstance()
    {
        if (!instance)
        {
            // The first panel found is cached; if there is none, a message is logged and null is
            // returned.
            instance = FindObjectOfType(typeof(ReliveUIScript)) as ReliveUIScript;
            if (!instance)
                Debug.Log("场景需要一个可以被使用的对象");
        }
        return instance;
    }
}
