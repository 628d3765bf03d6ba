/*
 * Persistent singleton pool of LineRenderer objects parented to itself on the LineRender sorting
 * layer. Five are prebuilt in Awake; GetActive hands out the first inactive one, cleared of
 * points, and grows the pool when all are in use. DeactiveAll shrinks the pool back to five and
 * hides every renderer, and DeactiveLast hides the highest-indexed visible one.
 */
using System.Collections.Generic;
using UnityEngine;
using CyreVex.Utilities;
using CyreVex;

public class LineRenderersPool : SingletonPersistent<LineRenderersPool>
{
    private List<LineRenderer> pools;
    const int MAX_POOLS = 5;
    const string LINE_LAYER = "LineRender";

    public List<LineRenderer> Pools
    {
        get
        {
            return pools;
        }
    }
    public override void Awake()
    {
        base.Awake();

        pools = new List<LineRenderer>();
        for (int i = 0; i < MAX_POOLS; i++)
        {
            pools.Add(GetNewLineRenderer());
        }
    }

    public LineRenderer GetActive()
    {
        for (int i = 0, count = pools.Count; i < count; i++)
        {
            if (!pools[i].gameObject.activeSelf)
            {
                ActiveLineRenderer(pools[i]);
                return pools[i];
            }
        }
        LineRenderer lineRenderer = GetNewLineRenderer();
        ActiveLineRenderer(lineRenderer);
        pools.Add(lineRenderer);
        return lineRenderer;
    }

    /// <summary>
    /// Counts the run of active renderers from index 0 up to the first inactive one; it equals the
    /// active total only while active renderers occupy the front of the list.
    /// </summary>
    public int CountActive
    {
        get
        {
            for (int i = 0, count = pools.Count; i < count; i++)
            {
                if (!pools[i].gameObject.activeSelf)
                {
                    return i;
                }
            }
            return pools.Count;
        }
    }

    public void DeactiveAll()
    {
		if (isDestroyed)
        {
            return;
        }
        // Extra renderers are destroyed from the end, so the five kept are the oldest.
        while (pools.Count > MAX_POOLS)
        {
            LineRenderer lineRender = pools[pools.Count - 1];
            pools.Remove(lineRender);
            Destroy(lineRender.gameObject);
        }
        for (int i = 0, count = pools.Count; i < count; i++)
        {
            pools[i].gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// Static, so once this object is destroyed, later calls to DeactiveAll and DeactiveLast return
	/// early instead of touching destroyed renderers.
	/// </summary>
	private static bool isDestroyed = false;
	public void OnDestroy()
	{
		isDestroyed = true;
	}
    public int DeactiveLast()
    {
		if (isDestroyed)
        {
            return -1;
        }
        // Scans from the end and returns the index of the renderer it hid, or -1 if none was
        // active.
        for (int i = pools.Count - 1; i >= 0; i--)
        {
            if (pools[i].gameObject.activeSelf)
            {
                pools[i].gameObject.SetActive(false);
                return i;
            }
        }
        return -1;
    }

    private LineRenderer GetNewLineRenderer()
    {
        GameObject lineRendererObj = new GameObject("LineRendererObj");
        LineRenderer lineRenderer = lineRendererObj.AddComponent<LineRenderer>();
        lineRenderer.transform.SetParent(transform);
        lineRenderer.gameObject.SetActive(false);
        lineRenderer.sortingLayerName = LINE_LAYER;

        return lineRenderer;
    }

    private void ActiveLineRenderer(LineRenderer lineRenderer)
    {
        lineRenderer.positionCount = 0;
        lineRenderer.gameObject.SetActive(true);
    }

}
