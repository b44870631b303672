/*
 * Each frame, shifts each captured child layer's local x and y off its starting x and y along the
 * camera-to-object direction, and keeps the layer's own z. Start must run first: it fills Layers
 * and StartPoses from the children in the same index order, and SetLayersOffset pairs them by that
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParallaxLayers : MonoBehaviour
{
    public Camera Cam;
    public List<Transform> Layers;
    public List<Vector3> StartPoses;

    void Start()
    {
        StartPoses = new List<Vector3>();

        Layers = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform Layer = transform.GetChild(i);
            Layers.Add(Layer);
            StartPoses.Add(Layer.localPosition);
        }
    }

    void Update()
    {
        SetLayersOffset();
    }

    void SetLayersOffset()
    {
        Vector3 CamToThis = (transform.position - Cam.transform.position).normalized;
        for (int i = 0; i < Layers.Count; i++)
        {
            Vector3 PivotPoint = new Vector3(StartPoses[i].x, StartPoses[i].y, 0);
            Vector3 NearestPoint = CamToThis * Vector3.Distance(Layers[i].localPosition - PivotPoint, Cam.transform.position);
            // A layer whose starting z is negative is pushed the opposite way.
            if (StartPoses[i].z < 0)
            {
                NearestPoint *= -1;
            }
            Layers[i].localPosition = new Vector3(NearestPoint.x, NearestPoint.y, Layers[i].localPosition.z) + PivotPoint;

        }
        Debug.DrawRay(Cam.transform.position, CamToThis * 400, Color.red);
    }
}
