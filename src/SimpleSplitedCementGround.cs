/*
 * Fills a cement area by growing child meshes instead of raising vertices: each
 * HeightNormalDependenMeshExpantion holds a 0..1 percent that Revers advances on every hit, and
 * the mean is reported as job progress. Awake hides the cement container until Init shows it and
 * collects the models. Finish and LoadVariables index models, so Init must have run first. Saved
 * heights are the per-model percents.
 */
using UnityEngine;

public class SimpleSplitedCementGround : CementParentGround
{
    [TooltipAttribute("Ostatecznie wymagana ilosc cementu")]
    public float requiredCementTotal = 10000;

    public float maxHeight;

    public GameObject cementObjectsContainer;

    private float startHeight;

    private HeightNormalDependenMeshExpantion[] models;

    public override void Init()
    {
        if (!initGround)
            return;

        this.Setup();

        if (build != null)
            this.PrepareToUse();

        base.Init();

        cementObjectsContainer.SetActive(true);
        startHeight = cementObjectsContainer.transform.localPosition.z;

        models = GetComponentsInChildren<HeightNormalDependenMeshExpantion>();

        for (int i = 0; i < models.Length; i++)
        {
            models[i].Init();
        }
    }

    public override float Revers(Vector3 point, Vector3 sourcePosition, float vehilceDropSpeed, ref float radious, Collider hitCollider, float vehicleQuantity = -1)
    {
        float depthSpeedCoef = vehilceDropSpeed;

        // The hit point and collider are ignored: every model advances by depthChange per call,
        // e.g. stepDepthSize 0.001 at speed 2 adds 0.002.
        float depthChange = depthSpeedCoef * stepDepthSize;

        float processed = 0;

        if(models != null)
        {
            for (int i = 0; i < models.Length; i++)
            {
                if (models[i] != null)
                {
                    // processed sums each model's percent before this call's increase, and null
                    // models still count in the divisor, so reported progress trails the meshes by
                    // one step.
                    processed += models[i].percent;
                    if (models[i].percent < 1)
                        models[i].SetMeshPercentage(models[i].percent + depthChange);
                }
            }
            processed /= models.Length;
        }

        JobProgress(processed);

        // Cement used this step, depthChange * requiredCementTotal (0.002 * 10000 = 20 in the
        // example), never less than 0.001, even once every model is full.
        return Mathf.Max(depthChange * requiredCementTotal, .001f);
    }
    void Awake()
    {
        // Runs before Init, so the container starts hidden; defaultLayer is captured only on an
        // object not yet inited.
        if (!this.inited)
        {
            defaultLayer = gameObject.layer;
            if(cementObjectsContainer != null)
                cementObjectsContainer.SetActive(false);
        }
    }

    public override void Finish(bool skipped = false)
    {
        base.Finish(skipped);
        SetPercent(1);
    }

    /// <summary>
    /// One entry per model holding its percent, or a single 0 when there are no models.
    /// </summary>
    public override float[] GetVertsHeights()
    {
        if(models == null || models.Length == 0)
        {
            return new float[] { 0 };
        }

        float[] tab = new float[models.Length];

        for (int i = 0; i < models.Length; i++)
        {
            tab[i] += models[i].percent;
        }
        return tab;
    }

    public override void LoadVariables(PlotData pd)
    {
        base.LoadVariables(pd);
        float[] tab = pd.concreteVerts;
        
        float processed = 0;
        // Expects at least as many saved values as models; progress is their sum divided by the
        // number of saved values.
        for (int i = 0; i < models.Length; i++)
        {
            processed += tab[i];
            models[i].SetMeshPercentage(tab[i]);            
        }
        processed /= tab.Length;
        JobProgress(processed);
    }

    private void SetPercent(float percent)
    {
        for (int i = 0; i < models.Length; i++)
        {
            models[i].SetMeshPercentage(percent);
        }
    }
}
