/*
 * Drives a depot's looping sound effects and shows or hides its parts by ownership. SetSoundVolume
 * only stores a target volume, and Update moves the applied volume toward it frame by frame.
 * ApplyVolume writes half of the current volume to every source in DepotAudios. SetProperties
 * toggles child objects to match each DepotProperties' Owned flag, and PlayAudio starts or stops
 * all sources together.
 */
using UnityEngine;


public class DepotConfigurator : MonoBehaviour {
    public AudioSource[] DepotAudios;
    /// <summary>
    /// Target volume set by SetSoundVolume. The current volume starts at 0, so the first target
    /// fades in from silence.
    /// </summary>
    private float _sfxvolume;
    private float _sfxcurvolume;

    # region Unity Interface

    private void Update() {
        if (_sfxcurvolume == _sfxvolume)
            return;

        if (_sfxcurvolume < _sfxvolume) {
            // The volume moves at one unit per second. With a target of 0.8, it reaches 0.5 after
            // half a second, and the sources then play at 0.25.
            _sfxcurvolume += Time.deltaTime;
            // Clamping to the target makes the equality check above succeed exactly, which ends
            // the fade.
            if (_sfxcurvolume > _sfxvolume)
                _sfxcurvolume = _sfxvolume;

            this.ApplyVolume(_sfxcurvolume);
        } else {
            _sfxcurvolume -= Time.deltaTime;
            if (_sfxcurvolume < _sfxvolume)
                _sfxcurvolume = _sfxvolume;

            this.ApplyVolume(_sfxcurvolume);
        }
    }

    #endregion

    public void SetProperties(DepotProperties[] props) {
        foreach (DepotProperties p in props) {
            // Entries with no object names are skipped.
            if (p.ObjectName == null || p.ObjectName.Length == 0)
                continue;

            foreach (string oname in p.ObjectName)
                SSTools.FindChildTransform(oname, transform, true).gameObject.SetActive(p.Owned);
        }
    }

    public void SetSoundVolume(float vol) {
        _sfxvolume = vol;
    }

    public void PlayAudio(bool play) {
        foreach (AudioSource src in DepotAudios) {
            if (play)
                src.Play();
            else
                src.Stop();
        }
    }

    private void ApplyVolume(float vol) {
        foreach (AudioSource src in DepotAudios)
            src.volume = vol / 2.0f;
    }
}
