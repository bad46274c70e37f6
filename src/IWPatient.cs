/*
 * Manages a patient asset: its figure, pickup trigger, vehicles, their materials and a snapshot of
 * its child transforms. Awake records each descendant's local position and rotation, and Reset
 * restores them and shows or hides the patient, trigger and particle together. DeSerializeCustom
 * reads the saved number, name, clothes, skin and optional vehicle colors, applies the materials,
 * then lets the game manager decide visibility and pickup. Show makes the asset visible only when
 * that decision allowed it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IWPatient : IWAsset
{
    [HideInInspector]
    public int PatientClothes = -1;
    [HideInInspector]
    public int PatientSkin = -1;
    [HideInInspector]
    public int Number;
    public string Name;
    public GameObject Patient;
    public Renderer[] Vehicles;
    public Renderer PatientRenderer;
    public AccidentColorData ColorData;
    public EmergencyCategory Category = EmergencyCategory.eNormal;

    private IWGameManager _iwg;

    private GameObject _trigger;
    /// <summary>
    /// Filled once in Awake, so transforms added later are never restored.
    /// </summary>
    private Dictionary<Transform, StateRecord> _state = new Dictionary<Transform, StateRecord>();

    /// <summary>
    /// False until OnPatientAssetLoaded returns true, so Show(true) keeps the asset hidden before
    /// deserialization.
    /// </summary>
    private bool _visible;

    public bool EnableTrigger { set { _trigger.SetActive(value); } }

    private void Awake()
    {
        _iwg = GameManager.Instance() as IWGameManager;
        // The trigger is the first child with a PatientTriggerHelper; EnableTrigger and
        // ShowParticle need it to have been found.
        PatientTriggerHelper pth=GetComponentInChildren<PatientTriggerHelper>();
        if (pth) {
            _trigger = pth.gameObject;
        }
        for (int i=0; i<Transf.childCount; ++i) {
            CollectState(Transf.GetChild(i));
        }
    }

    public override void Show(bool visible)
    {
        base.Show(visible && _visible);
    }

    public void Initialize(PatientObjectData pod)
    {
        
    }

    public void Reset(bool showpickup= true)
    {
        RestoreState();
        if(Patient!=null) { 
            Patient.SetActive(showpickup);
        }
        EnableTrigger = showpickup;
        ShowParticle(showpickup);
    }

    public override object SerializeCustom()
    {
        // Four entries in the order DeSerializeCustom reads them. A list with no fifth
        // vehicle-color entry makes the vehicles get random colors.
        return new List<object>{ Number, Name, PatientClothes, PatientSkin };
    }

    public override void DeSerializeCustom(object custom)
    {
        IList cl = custom as IList;
        if (cl != null) {
            // Only the number is required; each later entry is read only when the list is long
            // enough.
            Number = Convert.ToInt32(cl[0]);
            if (cl.Count > 1) {
                Name = cl[1] as string;
            }
            if (cl.Count > 2) {
                PatientClothes = Convert.ToInt32(cl[2]);
            }
            if (cl.Count > 3) {
                PatientSkin = Convert.ToInt32(cl[3]);
            }
            if (cl.Count > 4) {
                IList l = cl[4] as IList;
                // If the saved color count differs from the vehicle count, every vehicle is
                // randomized. Otherwise each index n picks material n, a negative n picks a random
                // one, and an n past the end leaves that vehicle unchanged.
                if(l.Count!=Vehicles.Length) {
                    CreateVehicleColorData();
                } else {
                    if(Vehicles!=null) {
                        for(int i=0; i<Vehicles.Length; ++i) {
                            if(i<l.Count) {
                                int n=Convert.ToInt32(l[i]);
                                if(n<ColorData.VehicleMaterials.Length) {
                                    Material[] mats=Vehicles[i].sharedMaterials;
                                    mats[1] = (n<0) ? ColorData.VehicleMaterials[UnityEngine.Random.Range(0,ColorData.VehicleMaterials.Length)] : ColorData.VehicleMaterials[n];
                                    Vehicles[i].sharedMaterials = mats;
                                }
                            }
                        }
                    }
                }
            } else {
                CreateVehicleColorData();
            }
        }
        SetPatientMaterials();
        bool pickup=true;
        // The manager can change pickup through the ref argument. If it reports the asset as not
        // visible, Reset is skipped.
        _visible = _iwg.OnPatientAssetLoaded(this, ref pickup);
        if (_visible) {
            Reset(pickup);
        }
    }

    protected void Update()
    {
    }

    public void CreateVehicleColorData()
    {
        for (int i=0; i<Vehicles.Length; ++i) {
            Material[] mats = Vehicles[i].sharedMaterials;
            // Replaces material slot 1, so each vehicle renderer needs at least two material
            // slots.
            mats[1] = ColorData.VehicleMaterials[UnityEngine.Random.Range(0,ColorData.VehicleMaterials.Length)];
            Vehicles[i].sharedMaterials = mats;
        }
    }

    public void SetPatientMaterials()
    {
        if(PatientRenderer && ColorData!=null) {
            Material[] mats = PatientRenderer.sharedMaterials;
            // Slot 0 gets the skin and slot 1 the clothes, looked up by the stored indices.
            mats[0] = ColorData.GetSkin(PatientSkin);
            mats[1] = ColorData.GetClothes(PatientClothes);
            PatientRenderer.sharedMaterials = mats;
        }
    }

    public void ShowParticle(bool show)
    {
        _trigger.GetComponent<ParticleSystem>().GetComponent<ParticleSystemRenderer>().renderMode = (show) ? ParticleSystemRenderMode.Mesh : ParticleSystemRenderMode.None;
        _trigger.GetComponentInChildren<MeshRenderer>().enabled = show;
    }

    public void HidePatient()
    {
        if(Patient!=null) {
            Patient.SetActive(false);
        }
    }

    private void CollectState(Transform t)
    {
        // Records the transform, then its descendants depth-first; the root itself is not
        // recorded.
        _state.Add(t, new StateRecord(t.localPosition, t.localRotation));
        for (int i=0; i<t.childCount; ++i) {
            CollectState(t.GetChild(i));
        }
    }

    private void RestoreState()
    {
        for (int i = 0; i < Transf.childCount; ++i)
        {
            RestoreState(Transf.GetChild(i));
        }
    }

    private void RestoreState(Transform t)
    {
        // Transforms with no record are skipped, but their children are still visited.
        if(_state.ContainsKey(t)) {
            StateRecord sr = _state[t];
            t.localPosition = sr.pos;
            t.localRotation = sr.rot;
        }
        for (int i=0; i<t.childCount; ++i) {
            RestoreState(t.GetChild(i));
        }
    }


    private class StateRecord
    {
        public Vector3 pos;
        public Quaternion rot;

        public StateRecord(Vector3 p, Quaternion r)
        {
            pos = p;
            rot = r;
        }
    }

    public static IWPatient current;
}
