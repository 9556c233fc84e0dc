/*
 * Runs a ten-second offer to continue after a loss, with a draining bar and a tick every second,
 * and ends the game unless a button is pressed first. CountDown schedules its next call through a
 * tween callback, and both buttons kill the bar tween by its id and set isClickButton so the
 * pending tick stops.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanelContinue : MonoBehaviour
{
    public TextMeshProUGUI textCount;
    public TextMeshProUGUI scoreCount;
    public Image progress;

    private int count = 10;
    private bool countStart;
    private bool isClickButton;

    public GameObject buttonNothanks;
    public GameObject buttonContinue;

    private void OnEnable()
    {
        scoreCount.text = PlayerPrefs.GetInt("player_now_score").ToString();
        isClickButton = false;
        Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_gameover_first");
        buttonNothanks.SetActive(false);
        StartTime();

        // Killing first keeps repeated enables from stacking endless pulse loops.
        buttonContinue.transform.DOKill();
        buttonContinue.transform.DOScale(1f, 0.0f);
        buttonContinue.transform.DOScale(1.05f, 0.15f).SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
    }

    private void OnDisable()
    {
        countStart = false;
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    private void StartTime()
    {
        countStart = true;
        count = 10;

        textCount.text = count.ToString();
        progress.fillAmount = 1f;

        // Id "1" lets the buttons stop this tween, which runs for count (ten) seconds on unscaled
        // time.
        DOTween.To(() => (progress.fillAmount), x => progress.fillAmount = x, 0, count)
                .SetEase(Ease.Linear)
                .SetUpdate(true)
                .SetId("1");

        CountDown();
    }

    /// <summary>
    /// Starting from count 10, the first call shows 9, the call at nine seconds shows 0, and the
    /// call at ten seconds ends the game.
    /// </summary>
    private void CountDown()
    {
        if (count <= 0)
        {
            this.gameObject.SetActive(false);
            CtrGame.instance.GameOver();
        }
        else
        {
            if (isClickButton)
            {
                return;
            }

            count--;
            // This shows the no-thanks button from the second tick onward.
            if (count <= 8) {
                buttonNothanks.SetActive(true);
            }
            textCount.text = $"{count}";

            Singleton<SoundManager>.Instance.PlayEffect("sound_play_sfx_gameover_continue");

            // This one-second Z tween serves as the tick timer, and killing id "1" leaves it
            // running, which is why CountDown checks isClickButton.
            transform.DOMoveZ(0, 1)
                     .OnComplete(() =>
                     {
                         CountDown();
                     }).SetUpdate(true);
        }
    }

    /// <summary>
    /// 继续
    /// </summary>
    public void ClickContinue()
    {
        DOTween.Kill("1"); 

        isClickButton = true;
        countStart = false;

        Singleton<AdManager>.Instance.SetTypeResurrection();
        Singleton<AdManager>.Instance.ShowRewardAd();

        this.gameObject.SetActive(false);
    }

    public void ClockNoThanks()
    {
        DOTween.Kill("1");

        isClickButton = true;
        countStart = false;

        this.gameObject.SetActive(false);

        CtrGame.instance.GameOver();
    }
}
