/*
 * Handles finger and stylus drawing with pooled LineRenderers, replays stored strokes, saves
 * finished strokes, and reports the screen area of the drawing for capture. Update starts a stroke
 * on touch down and appends world points while the touch moves. On touch up it raises
 * CaptureImageEvent with the rect from GetDrawingBoundary. Per-stroke colour indices and bounding
 * boxes live in lists that grow with each stroke and shrink in EraseButtonPressed. AutoDraw
 * redraws a PointsInfo one point per frame, and OnEndResult writes the active renderers to a
 * .points JSON file in the same point format.
 */
using CyreVex.Utilities;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CyreVex;
using System;
using System.Linq;
using Logger = CyreVex.Logger;

/// <summary>
/// One stroke in JsonUtility form: its points without the camera offset and the index of its colour
/// item.
/// </summary>
[System.Serializable]
public class Points
{
    public List<Vector2> points;
    public int colorIndex;
}

[System.Serializable]
public class PointsInfo
{
    public List<Points> data;

    /// <summary>
    /// Starts data as an empty list so strokes can be appended without a null check.
    /// </summary>
    public PointsInfo()
    {
        data = new List<Points>();
    }
}
public class DrawingModule : MonoBehaviour {

    /// <summary>
    /// Added to every replayed point in AutoDraw and subtracted when saving, so stored points are
    /// relative to this offset.
    /// </summary>
    public Vector2 cameraOffset;
    public ShopData shopData;
    public SaveGameData gameData;
    public RoundInfo roundInfo;

    public BasicEvent StorageException;
    
    /// <summary>
    /// Base stroke width in world units; GetDrawingBoundary converts it to pixels at 100 per unit.
    /// </summary>
    public float lineWidth;
    /// <summary>
    /// Tolerance passed to LineRenderer.Simplify at touch up when simplifyLine is set.
    /// </summary>
    public float tolerantLine;
    public bool simplifyLine = false;

    public RectEvent CaptureImageEvent;

    LineRenderer lineRenderer = null;
    bool isTouchDown = false;

    /// <summary>
    /// One entry per stroke. Each new entry starts as a copy of the previous one, so the last entry
    /// is the bounding box of all strokes so far, and popping it on erase restores the box from
    /// before that stroke.
    /// </summary>
    List<Vector2> minVectors = new List<Vector2>(), maxVectors = new List<Vector2>();
    /// <summary>
    /// Colour index of each hand-drawn stroke, in drawing order.
    /// </summary>
    List<int> colorList = new List<int>();
    /// <summary>
    /// Last appended point, reset to zero on touch down and used to skip a sample identical to the
    /// previous one.
    /// </summary>
    Vector3 lastPoint = Vector3.zero;

    const int PIXELS_PER_UNIT = 100;

    Coroutine PredictCoroutine;

    bool readyToCapture = false;
    bool isGameEnded = false;
    Coroutine autodrawCoroutine;
    PointsInfo info;

    /// <summary>
    /// -1 means each replayed stroke keeps its stored colour; any other value forces that colour on
    /// every stroke.
    /// </summary>
    int colorID;
    const int MAX_DRAWING_FOLDER = 2;

    void OnDisable()
    {
        ResetAll();
    }

    void OnEnable()
    {
        isGameEnded = false;
    }

    /// <summary>
    /// Replays the given strokes in their own colours, stopping any replay already running first.
    /// </summary>
    public void OnAutoDrawEventRaise(PointsInfo info)
    {
        if (autodrawCoroutine != null)
        {
            StopCoroutine(autodrawCoroutine);
        }
        colorID = -1;
        this.info = info;
        autodrawCoroutine = StartCoroutine(AutoDraw(info));
    }

    public void OnOtherDrawEventRaise(string itemName)
    {
        try { 
            if (autodrawCoroutine != null)
            {
                StopCoroutine(autodrawCoroutine);
            }
            // Normalizes the name the same way as the saved .points file name, e.g. " Hot Dog"
            // becomes "hot_dog".
            itemName = itemName.ToLower().Trim().Replace(" ", "_");

            SingletonPersistent<AssetBundleMgr>.Instance.GetDrawingData( itemName , StreamingAssetAutoDrawResponse);
        }
        catch (Exception e) {
            Logger.Error( e.Message, string.Format("[item - {0}]", itemName));

            info = null;
        }
    }

    /// <summary>
    /// Callback for the loaded stroke data. Empty or null text starts nothing; otherwise one random
    /// shop colour is applied to every stroke.
    /// </summary>
    void StreamingAssetAutoDrawResponse(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            colorID = UnityEngine.Random.Range(0, shopData.colorItems.Count);
            info = JsonUtility.FromJson<PointsInfo>(text);
            autodrawCoroutine = StartCoroutine(AutoDraw(info));
        }
    }

    /// <summary>
    /// Replays the last loaded strokes from the start, keeping the colour choice of the previous
    /// replay.
    /// </summary>
    public void OnRestartDrawingEvent()
    {
        try { 
            if (autodrawCoroutine != null)
            {
                StopCoroutine(autodrawCoroutine);
            }
            if (info != null)
            {
                autodrawCoroutine = StartCoroutine(AutoDraw(info));
            }
        }
        catch (Exception e) {
            Logger.Error(e.Message, "[ResetDrawing]");
        }
    }

    IEnumerator AutoDraw(PointsInfo info)
    {
        // Hides every pooled line before drawing, so a replay replaces hand-drawn strokes. The
        // per-stroke lists used for erase and bounds are not changed here.
        LineRenderersPool.Instance.DeactiveAll();

        for(int i = 0; i < info.data.Count; i++)
        {
            var cID = colorID >= 0 ? colorID : info.data[i].colorIndex;

            LineRenderer lineRenderer = GetNewLineRenderer(cID);
            for (int j = 0; j < info.data[i].points.Count; j++)
            {
                //Store points
                Vector3[] tempPos = new Vector3[lineRenderer.positionCount + 1];
                lineRenderer.GetPositions(tempPos);
                tempPos[tempPos.Length - 1] = new Vector3(info.data[i].points[j].x + cameraOffset.x,
                                            info.data[i].points[j].y + cameraOffset.y, 0f);
                lineRenderer.positionCount = tempPos.Length;
                // LineRenderer has no single-point append, so the count grows by one and the
                // copied array, with the new point last, is written back.
                lineRenderer.SetPositions(tempPos);
                // One point per frame gives the drawing-in-progress effect; a 200-point stroke
                // takes 200 frames.
                yield return new WaitForEndOfFrame();
            }
        }

        autodrawCoroutine = null;
        Debug.LogWarning("Done drawing");
        yield break;
    }

    /// <summary>
    /// Runs from OnDisable. It stops replay, hides all lines and clears per-stroke state, so the
    /// next enable starts blank.
    /// </summary>
    void ResetAll()
    {
        if (autodrawCoroutine != null)
        {
            StopCoroutine(autodrawCoroutine);
        }
        autodrawCoroutine = null;

        LineRenderersPool.Instance.DeactiveAll();
        colorList.Clear();
        sortOrder = 0;
        minVectors.Clear();
        maxVectors.Clear();
    }

    /// <summary>
    /// Removes the newest stroke: the last pooled line and the last entry of each per-stroke list
    /// are dropped. sortOrder steps back so the next stroke reuses that layer, and it never goes
    /// below 0.
    /// </summary>
    public void EraseButtonPressed()
    {
        if (autodrawCoroutine != null)
        {
            StopCoroutine(autodrawCoroutine);
        }
        autodrawCoroutine = null;

        LineRenderersPool.Instance.DeactiveLast();
        if (minVectors.Count > 0)
        {
            minVectors.RemoveAt(minVectors.Count - 1);
        }
        if (maxVectors.Count > 0)
        {
            maxVectors.RemoveAt(maxVectors.Count - 1);
        }
        if(colorList.Count > 0)
        {
            colorList.RemoveAt(colorList.Count - 1);
        }

        if(--sortOrder < 0)
        {
            sortOrder = 0;
        }
    }

    public void OnSaveDrawData()
    {
    }

    /// <summary>
    /// Stops input handling for the round and saves the current strokes under the round's item
    /// name; isCorrect is not read.
    /// </summary>
    public void OnEndResult(bool isCorrect)
    {
        isGameEnded = true;
        SavePointsInfoToFile(roundInfo.GetCurrentItemName());
    }

    void SavePointsInfoToFile(string fileName)
    {
        // Nothing is saved when the pool singleton is absent.
        if (LineRenderersPool.Instance == null)
        {
            return;
        }

        string dataPath = Path.Combine(Application.persistentDataPath, fileName.ToLower().Trim().Replace(" ","_") + ".points");
        PointsInfo info = new PointsInfo();

        List<LineRenderer> renderers = LineRenderersPool.Instance.Pools;

        for (int i = 0, l = renderers.Count; i < l; i++)
        {
            //Only active
            if (renderers[i].gameObject.activeSelf)
            {
                Vector3[] points = new Vector3[renderers[i].positionCount];
                renderers[i].GetPositions(points);

                Points pointEntry = new Points();

                try
                {
                    // colorList is indexed by pool position i. If that index is out of range, the
                    // exception is logged and the currently selected colour is stored instead.
                    pointEntry.colorIndex = colorList[i];
                }
                catch(Exception e)
                {
                    Logger.Error(e.Message, "[SavePointsInfoToFile]");
                    pointEntry.colorIndex = gameData.ColorIndex;
                }
                
                pointEntry.points = new List<Vector2>();

                //Append data, with the camera offset removed as AutoDraw adds it back
                for (int j = 0, length = points.Length; j < length; j++)
                {
                    pointEntry.points.Add(new Vector2(points[j].x - cameraOffset.x, points[j].y - cameraOffset.y));
                }
                info.data.Add(pointEntry);
            }
        }

        // A file is written only if at least one active stroke exists, and a failed write raises
        // StorageException.
        if (info.data.Count > 0)
        {
            var data = JsonUtility.ToJson(info);
            Logger.Warning(string.Format("dataPath: {0}\nData:{1}\nDataCount: {2}", dataPath, data, info.data.Count), "[CyreVex]");
            try
            {
                File.WriteAllText(dataPath, data);
            }
            catch (Exception)
            {
                StorageException.Raise();
            }
        }
    }

    /// <summary>
    /// No capture happens after the round ends or while no line is active. Otherwise forceCapture
    /// or readyToCapture lets the rect go out, and readyToCapture is cleared.
    /// </summary>
    void RaiseCaptureImage(bool forceCapture = false)
    {
        if(isGameEnded || LineRenderersPool.Instance.CountActive == 0)
        {
            return;
        }
        
        if (readyToCapture || forceCapture)
        {
            readyToCapture = false;
            CaptureImageEvent.Raise(GetDrawingBoundary());
        }
    }

    /// <summary>
    /// Sorting order for the next stroke, so later strokes render above earlier ones.
    /// </summary>
    private int sortOrder = 0;

    /// <summary>
    /// Stylus force scaled to at most 2; it keeps its last value when a sample reports zero
    /// pressure.
    /// </summary>
    public float _touchForce = 0;

    void Update()
    {
        // Frames in which the touch is over a UI element do nothing, including touch-up handling.
        if(isGameEnded || InputWrapper.IsPointerOverGameObject(0))
        {
            return;
        }

        if (InputWrapper.GetTouchDown(0))
        {
            isTouchDown = true;
            // Each stroke gets its own stylus width curve.
            curve = null;

            // colorList, minVectors and maxVectors each gain one entry per touch down, which keeps
            // them aligned for EraseButtonPressed.
            colorList.Add(gameData.ColorIndex);

            lineRenderer = GetNewLineRenderer(gameData.ColorIndex);
            lineRenderer.sortingOrder = sortOrder++;
            
            lastPoint = Vector3.zero;
            // The first stroke's box starts at the touch point. Later strokes copy the previous
            // box, so the last entry keeps covering all strokes.
            if (minVectors.Count == 0)
            {
                Vector3 touchPos = InputWrapper.GetTouchPosition(0);
                // Using the camera's distance as z places the point on the plane that far in front
                // of the camera.
                touchPos.z = Mathf.Abs(Camera.main.transform.position.z);
                touchPos = Camera.main.ScreenToWorldPoint(touchPos);

                minVectors.Add(new Vector2(touchPos.x, touchPos.y));
                maxVectors.Add(new Vector2(touchPos.x, touchPos.y));
            }
            else
            {
                int index = minVectors.Count - 1;
                minVectors.Add(new Vector2(minVectors[index].x, minVectors[index].y));
                maxVectors.Add(new Vector2(maxVectors[index].x, maxVectors[index].y));
            }
        }
        if (InputWrapper.IsTouchOnScreen(0) && isTouchDown && lineRenderer != null)
        {
            bool isPressure = false;

            // Only stylus touches vary width; finger strokes keep the flat curve set by
            // GetNewLineRenderer.
            if (Input.touchCount > 0 
                && Input.GetTouch(0).type == TouchType.Stylus)
            {
                isPressure = true;
            }

            if (isPressure && curve == null)
            {
                curve = new CurveAnimationData();
            }

            Vector3 touchPos = InputWrapper.GetTouchPosition(0);
            touchPos.z = Mathf.Abs(Camera.main.transform.position.z);
            touchPos = Camera.main.ScreenToWorldPoint(touchPos);

            // Exact comparison, so a stationary touch adds no duplicate point.
            if (!lastPoint.Equals(touchPos))
            {
                //If not duplicate last point
                //Store points
                Vector3[] tempPos = new Vector3[lineRenderer.positionCount + 1];
                lineRenderer.GetPositions(tempPos);
                tempPos[tempPos.Length - 1] = touchPos;  
                lineRenderer.positionCount = tempPos.Length;
                lineRenderer.SetPositions(tempPos);

                if (isPressure)
                {
                    var touch = Input.GetTouch(0);

                    if(touch.maximumPossiblePressure > 0 
                        && touch.pressure > 0)
                    {
                        // Pressure at 30% of the maximum gives 1.5. Anything from 40% up is capped
                        // at 2, so the end width reaches at most three times lineWidth.
                        _touchForce = ( touch.pressure * 5 ) / touch.maximumPossiblePressure;
                        if (_touchForce > 2)
                        {
                            _touchForce = 2;
                        }
                    }
                    curve.AddPointWidth(touchPos, lineWidth, _touchForce);
                    lineRenderer.widthCurve = curve.Curve;
                }
                lastPoint = touchPos;

                // Grows the last union box to include this point.
                int index = minVectors.Count - 1;

                if (index >= 0)
                {
                    float posX = Mathf.Min(minVectors[index].x, touchPos.x);
                    float posY = Mathf.Min(minVectors[index].y, touchPos.y);
                    Vector2 newVector = minVectors[index];
                    newVector.x = posX;
                    newVector.y = posY;

                    minVectors[index] = newVector;

                    newVector = maxVectors[index];
                    posX = Mathf.Max(maxVectors[index].x, touchPos.x);
                    posY = Mathf.Max(maxVectors[index].y, touchPos.y);
                    newVector.x = posX;
                    newVector.y = posY;
                    maxVectors[index] = newVector;
                }
                
            }
        }
        if (InputWrapper.GetTouchUp(0) && lineRenderer != null)
        {
            if (isTouchDown)
            {
                // Simplify and capture run only for a stroke that began while drawing was allowed,
                // not for a release alone.
                if (simplifyLine)
                {
                    lineRenderer.Simplify(tolerantLine);
                }
                RaiseCaptureImage(true);
            }
            isTouchDown = false;
        }
    }

    /// <summary>
    /// Turns the last union box into a screen rect. The corners are converted to pixels and clamped
    /// at zero, padded by twice the pixel line width, squared up, clipped to the screen, and
    /// shifted back by one line width. With lineWidth 0.1 the pixel width is 10 and the padding 20.
    /// A box from (100,200) to (300,250) gives 220×70, which grows to 220×220 with its bottom moved
    /// to 200 + (50 − 200) / 2 = 125.
    /// </summary>
    Rect GetDrawingBoundary()
    {
        int minVectorsIndex = minVectors.Count - 1;
        if(minVectorsIndex < 0)
        {
            // Returns an empty Rect when no stroke has been drawn.
            return new Rect();
        }

        var scaledLineWidth = lineWidth * PIXELS_PER_UNIT;
        var offset = scaledLineWidth * 2;

        var minVector = minVectors[minVectorsIndex];
        var maxVector = maxVectors[minVectorsIndex];

        //Normalize to camera point
        Vector2 minCameraPoint = Camera.main.WorldToScreenPoint(minVector);
        minCameraPoint = new Vector2(Mathf.Max (minCameraPoint.x, 0), Mathf.Max(minCameraPoint.y, 0));

        Vector2 maxCameraPoint = Camera.main.WorldToScreenPoint(maxVector);
        maxCameraPoint = new Vector2(Mathf.Max(maxCameraPoint.x, 0), Mathf.Max(maxCameraPoint.y, 0));

        float width = maxCameraPoint.x - minCameraPoint.x + offset;
        float height = maxCameraPoint.y - minCameraPoint.y + offset;

        // The shorter side grows to the longer one, keeping the rect centred on the drawing.
        if (width > height)
        {
            height = width;
            minCameraPoint.y = minCameraPoint.y + (maxCameraPoint.y - maxCameraPoint.x + minCameraPoint.x - minCameraPoint.y) / 2;
        }
        else if(height > width)
        {
            width = height;
            minCameraPoint.x = minCameraPoint.x + (maxCameraPoint.x - maxCameraPoint.y + minCameraPoint.y - minCameraPoint.x) / 2;
        }

        // Trims the rect so it stays inside the screen on the right and top.
        if(minCameraPoint.x + width > Screen.width)
        {
            width = Mathf.Floor(Screen.width - minCameraPoint.x);
        }

        if(minCameraPoint.y + height > Screen.height)
        {
            height = Mathf.Floor(Screen.height - minCameraPoint.y);
        }

        return new Rect( Mathf.Max(minCameraPoint.x - scaledLineWidth, 0), Mathf.Max( minCameraPoint.y - scaledLineWidth, 0),  //Round to int prevent blur
                Mathf.Min ( Mathf.Ceil(width), Screen.width), Mathf.Min(Mathf.Ceil(height), Screen.height)); 
    }

    /// <summary>
    /// Takes a renderer from the pool and resets its points, material, colours and width, so
    /// nothing from an earlier stroke carries over.
    /// </summary>
    LineRenderer GetNewLineRenderer( int colorID)
    {
        LineRenderer newLineRenderer = LineRenderersPool.Instance.GetActive();

        newLineRenderer.positionCount = 0;

        newLineRenderer.textureMode = LineTextureMode.Tile;

        var colorItem = shopData.GetColorItemFromColorID(colorID);
        newLineRenderer.material = colorItem.material;

        newLineRenderer.startWidth = lineWidth;
        newLineRenderer.endWidth = lineWidth;
        newLineRenderer.startColor = colorItem.color;
        newLineRenderer.endColor = colorItem.color;

        // A high corner vertex count rounds sharp turns in the stroke.
        newLineRenderer.numCornerVertices = 90;
        newLineRenderer.widthCurve = AnimationCurve.Linear(0, lineWidth, 1, lineWidth);

        return newLineRenderer;
    }

    /// <summary>
    /// Width curve of the stylus stroke in progress; it is set to null on touch down and created on
    /// the first stylus sample.
    /// </summary>
    private CurveAnimationData curve;

    /// <summary>
    /// Builds a width curve in which key i sits at point i's share of the stroke's length. Key 0 is
    /// the base width at time 0. Each new point re-times the earlier keys and then adds a key at
    /// time 1 with width minWidth × (force + 1). For points 0, 3 and 4 units along a line, the
    /// middle key moves to 3/4 = 0.75 when the third point arrives.
    /// </summary>
    class CurveAnimationData
    {
        AnimationCurve _curve = new AnimationCurve();

        List<CurveAnimationPointData> listCurvePoint = new List<CurveAnimationPointData>();

        public float totalLength;

        public AnimationCurve Curve { get { return _curve; } }

        public void AddPointWidth(Vector3 pos, float minWidth, float force = 0)
        {
            var newPoint = new CurveAnimationPointData();
            newPoint.pos = pos;
            newPoint.force = force;

            // The first point only records a position; keys start with the second point, once a
            // length exists.
            if (listCurvePoint.Count > 0)
            {
                totalLength += Vector3.Distance(listCurvePoint[listCurvePoint.Count - 1].pos, pos);

                if(_curve.length > 1)
                {
                    float pathTotal = 0;
                    for(int i = 1;i < _curve.length;i++)
                    {
                        pathTotal += Vector3.Distance(listCurvePoint[i - 1].pos, listCurvePoint[i].pos);

                        Keyframe key = _curve.keys[i];
                        key.time = pathTotal / totalLength;
                        _curve.MoveKey(i, key);
                    }
                }
                else
                {
                    _curve.AddKey(0, minWidth);
                }

                _curve.AddKey(1, minWidth * (force + 1));
            }

            listCurvePoint.Add(newPoint);
        }
    }

    class CurveAnimationPointData{

        public Vector3 pos;
        public float force;
    }
}
