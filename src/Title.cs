/*
 * Runs the title intro as a coroutine. After 1.5 s the first logo fades out over 1 s, and the
 * title fades in as that fade ends. After a further 1.5 s the update popup is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins.Core.PathCore;

public class Title : MonoBehaviour
{
    public Image logoBratavex, logoTitle;

    public GameObject popupUpdate;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1.5f);
        logoBratavex.DOFade(0, 1).SetEase(Ease.OutSine);

        yield return new WaitForSeconds(1f);
        // The title image must start transparent for this fade-in to be visible.
        logoTitle.DOFade(1, 1).SetEase(Ease.OutSine);
        
        yield return new WaitForSeconds(1.5f);
        popupUpdate.SetActive(true);
        
    }
}
