using UnityEngine;


/// <summary>
/// Handles animation events for a depot grapple. It swaps between the loaded and empty grapple
/// models and plays its grab and moving sounds. Each handler reads the animator's current state on
/// layer 0, so one event can act differently depending on whether the clip belongs to the "Load" or
/// "Return" state. Start must run before any event fires, because _grapple is only set there.
/// </summary>
public class DepotGrappleHelper : MonoBehaviour {
    public AudioSource GrabAudio;
    public AudioSource MovingAudio;
    public GameObject LoadedGrapple;
    public GameObject EmptyGrapple;
    private Animator _grapple;

    # region Unity Interface

    private void Start() {
        this._grapple = GetComponent<Animator>();
    }

    #endregion

    #region Animation Events

    private void OnLoad() {
        // Loading only takes effect during the "Load" state, where the loaded model is shown and
        // the grab sound plays.
        if (_grapple.GetCurrentAnimatorStateInfo(0).IsName("Load")) {
            LoadedGrapple.SetActive(true);
            EmptyGrapple.SetActive(false);
            GrabAudio.Play();
        }
    }

    private void OnUnload() {
        // This also checks the "Load" state, so unloading swaps to the empty model only while that
        // state is current.
        if (_grapple.GetCurrentAnimatorStateInfo(0).IsName("Load")) {
            LoadedGrapple.SetActive(false);
            EmptyGrapple.SetActive(true);
            GrabAudio.Play();
        }
    }

    private void OnMove() {
        AnimatorStateInfo info = _grapple.GetCurrentAnimatorStateInfo(0);
        // In "Load", movement starts the moving sound. In "Return", the same event stops it.
        if (info.IsName("Load")) {
            MovingAudio.Play();
        } else if (info.IsName("Return")) {
            MovingAudio.Stop();
        }
    }

    private void OnStop() {
        AnimatorStateInfo info = _grapple.GetCurrentAnimatorStateInfo(0);
        // This mirrors OnMove: stop events silence the sound in "Load" but restart it in "Return".
        if (info.IsName("Load")) {
            MovingAudio.Stop();
        } else if (info.IsName("Return")) {
            MovingAudio.Play();
        }
    }

    #endregion
}
