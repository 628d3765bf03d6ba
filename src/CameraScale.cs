using UnityEngine;

public class CameraScale : MonoBehaviour {
    

    private Camera _mainCamera;
    
    // Default camera size
    private float _startSize = 6;
    
    // Use this for initialization
    void Start () {
        _mainCamera = GetComponent<Camera>();
        // The size authored on the camera replaces the default of 6. Without a Camera component,
        // _mainCamera is null and no scaling happens.
        _startSize = _mainCamera.orthographicSize;
        
        // This runs only once, so resolution changes after Start are not handled.
        CalculateResolution();
    }
	
    // Update is called once per frame
    void Update () {
			
    }

    /// <summary>
    /// Calculate the size of the camera
    /// </summary>
    void CalculateResolution()
    {
        if (_mainCamera == null)
            return;
        
        // Phone ratio 16:9 = 1.7777
        // Phone ratio 2:1 = 2
        float ratioDesign = 9f/16;

        // Get notch size
        Rect safeArea = Screen.safeArea;
		
        // Ratio of phone
        float ratioPhone = ((float)Screen.width/Screen.height);

        // If the phone is narrower than the design
        // We increase the size of the camera (keep the position)
        if (ratioDesign / ratioPhone >= 1f)
        {
            // The design ratio is 9/16 = 0.5625 (width/height). On a 1080x2160 screen the ratio is
            // 0.5, so size = start * 1.125, which keeps the design width visible. Wider screens
            // keep the start size.
            _mainCamera.orthographicSize = _startSize * ratioDesign / ratioPhone;
        }
    }
}
