/*
 * Shows a debug window with counters for frames per second, triangles and vertices. Awake creates
 * the three counter properties and opens the window through WindowsPool. The window gets the
 * properties themselves in a UIData dictionary, so it reads values that later change in place.
 * Each frame, Update adds a per-frame rate to an accumulator and counts the frame. A coroutine
 * started in Start averages these every _updateTime seconds into the FPS counter and clears them.
 */
using UnityEngine;
using System.Collections;

public class DebugInfoController : MonoBehaviour, IUIDataOwner 
{
    private FloatProperty _fpsCounter;
    private IntProperty _trisCounter;
    private IntProperty _vertsCounter;

    private DebugInfoWindowController _debugInfoWindowController;

    private float _timeCounter = 0;
    /// <summary>
    /// Seconds between counter refreshes, used as the coroutines' wait.
    /// </summary>
    private float _updateTime = 0.3f;

    private float _accum = 0f;
    private int _frames = 0;
    private int _tris = 0;
    private int _verts = 0;

    /// <summary>
    /// Snapshot of the GameObjects found in Start.
    /// </summary>
    private GameObject[] _filters;

    /// <summary>
    /// Only DebugInfoWindow gets entries; any other window type receives an empty dictionary. The
    /// keys are the names the window looks up.
    /// </summary>
    public UIData GetDataForUI(WindowType type)
    {
        var data = new System.Collections.Generic.Dictionary<string, object>();

        switch (type)
        {
            case WindowType.DebugInfoWindow:
                data.Add("fpsCounter", _fpsCounter);
                data.Add("trisCounter", _trisCounter);
                data.Add("vertsCounter", _vertsCounter);
                break;
        }

        return new UIData(data);
    }

    void Awake()
    {
        Init();
        _timeCounter = 0.0f;
    }

    void Start()
    {
        _filters = (GameObject[])FindObjectsOfType(typeof(GameObject));
        StartCoroutine(UpdateFpsCounterVer2());
    }

    void Update()
    {
        UpdateDebugInfo();

        // Per-frame rate scaled by timeScale: with deltaTime 0.02 and timeScale 1 this adds 50.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;
    }

    private void Init()
    {
        _fpsCounter = new FloatProperty();
        _vertsCounter = new IntProperty();
        // The properties must exist before GetDataForUI packs them, because the window keeps
        // references to these instances.
        _trisCounter = new IntProperty();
        
        _fpsCounter.Set(0f, false);
        _trisCounter.Set(0, false);
        _vertsCounter.Set(0, false);

        _debugInfoWindowController = new DebugInfoWindowController(
            GetDataForUI(WindowType.DebugInfoWindow), WindowsPriority.HighPriority);

        MonoSingleton<WindowsPool>.Instance.ShowWindow(_debugInfoWindowController);
        _debugInfoWindowController.UpdateData(GetDataForUI(WindowType.DebugInfoWindow));
    }

    private void UpdateDebugInfo()
    {
        if (_timeCounter < _updateTime)
        {
            _timeCounter += Time.deltaTime;
        }

        if (_timeCounter >= _updateTime)
        {
            _timeCounter = 0;
        }
    }

    private IEnumerator UpdateFpsCounter()
    {
        while(true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;

            yield return new WaitForSeconds(_updateTime);

            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            var fps = Mathf.RoundToInt(frameCount / timeSpan);

            _fpsCounter.Set(fps, false);
        }
    }

    private IEnumerator UpdateTrisCounter()
    {
        while (true)
        {
            _tris = 0;
            _verts = 0;
            for (int i = 0; i < _filters.Length; ++i)
            {
                if (_filters[i].isStatic) continue;

                var render = _filters[i].GetComponent<Renderer>();
                if (render != null && render.IsVisibleFrom(Camera.main) == true)
                {
                    var mf = _filters[i].GetComponent<MeshFilter>();
                    if (mf != null)
                    {
                        _tris += mf.mesh.triangles.Length / 3;
                        _verts += mf.mesh.vertexCount;
                    }
                }
            }

            _vertsCounter.Set(_verts, false);
            _trisCounter.Set(_tris, false);
            _filters = (GameObject[])FindObjectsOfType(typeof(GameObject));
            yield return new WaitForSeconds(_updateTime);
        }
    }

    private IEnumerator UpdateFpsCounterVer2()
    {      
        while (true)
        {
            // Mean of the per-frame rates since the last pass. Frames at 50 and 60 give _accum 110
            // and _frames 2, so fps is 55. When no frame has been counted yet, this float division
            // is 0/0 and yields NaN.
            var fps = _accum / _frames;

            _fpsCounter.Set(fps, false);

            _accum = 0f;
            _frames = 0;

            yield return new WaitForSeconds(_updateTime);
        }
    }
}
