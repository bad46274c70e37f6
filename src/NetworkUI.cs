/*
 * Animates the Dots as a window of up to CycleSize active dots that slides forward, then back, one
 * step every 0.2 seconds. _idx is the window's anchor, and _reverse sets whether the window
 * extends after or before it.
 */
using UnityEngine;

public class NetworkUI : MonoBehaviour
{
    public GameObject[] Dots;
    public int CycleSize = 3;

    private int _idx;
    private float _nextUpdate;
    private bool _reverse;
    
    // Use this for initialization
    void Start ()
    {
        foreach (var dot in Dots)
            dot.SetActive(false);

        _nextUpdate = Time.time + 0.2f;
    }
	
    // Update is called once per frame
    void Update ()
    {
        // Steps only once 0.2 seconds have passed since the last step.
        if (_nextUpdate >= Time.time)
            return;
        _nextUpdate = Time.time + 0.2f;

        foreach (var dot in Dots)
            dot.SetActive(false);

        if (!_reverse)
        {
            // Lights _idx and the following dots, up to CycleSize in all; with 5 dots and
            // CycleSize 3, _idx 0 lights 0, 1 and 2.
            for (int i = _idx; i < Dots.Length; i++)
            {
                Dots[i].SetActive(true);
                if (i - _idx >= CycleSize - 1)
                    break;
            }

            _idx++;
            // With 5 dots and CycleSize 3, _idx reaching 3 flips direction and restarts at 3,
            // lighting 3, 2 and 1.
            if (_idx > Dots.Length - (CycleSize))
            {
                _reverse = true;
                _idx = Dots.Length - 2;
            }
        }
        else
        {
            for (int i = _idx; i >= 0; i--)
            {
                Dots[i].SetActive(true);
                if (_idx - i >= CycleSize - 1)
                    break;
            }

            _idx--;

            // Continuing that example, _idx 2 switches back to forward from 0.
            if (_idx <= CycleSize - 1)
            {
                _reverse = false;
                _idx = 0;
            }
        }
    }
}
