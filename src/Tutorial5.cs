/*
 * Sets the duration of each tweener on this object and its active children from 2 seconds at zero
 * progress to 0.5 at full progress.
 */
using UnityEngine;

public class Tutorial5 : MonoBehaviour
{
    public void SetDurationToCurrentProgress()
    {
        foreach (UITweener t in GetComponentsInChildren<UITweener>())
        {
            // UIProgressBar.current is read here, so this has to run from a progress bar's change
            // callback; a value of 0.5 gives 1.25 seconds.
            t.duration = Mathf.Lerp(2f, 0.5f, UIProgressBar.current.value);
        }
    }
}
