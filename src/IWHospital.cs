/*
 * Drives a hospital asset's visible state: opening or closing sets the animator's Open flag and
 * shows or hides the interior together, and ShowParticle hides or shows the effect without
 * stopping its particle system.
 */
using UnityEngine;

public class IWHospital : IWAsset
{
    public GameObject Interior;
    public GameObject HospitalParticle;
    public Animator DoorAnimator;
    public Transform Spawn;

    public void OpenDoor()
    {
        DoorAnimator.SetBool("Open", true);
        Interior.SetActive(true);
    }

    public void CloseDoor()
    {
        DoorAnimator.SetBool("Open", false);
        Interior.SetActive(false);
    }

    public void ShowParticle(bool show)
    {
        ParticleSystem ps = HospitalParticle.GetComponent<ParticleSystem>();
        // Mode None keeps the system simulating while drawing nothing; Mesh draws each particle as
        // a mesh.
        ps.GetComponent<ParticleSystemRenderer>().renderMode = (show) ? ParticleSystemRenderMode.Mesh : ParticleSystemRenderMode.None;
        HospitalParticle.GetComponentInChildren<MeshRenderer>().enabled = show;
    }
}
