/*
 * A debug overlay that shows frames per second, triangle count and vertex count. It follows three
 * observable properties handed in by callers, and in each frame it reads the P and R keys to pause
 * or resume the game.
 */
using UnityEngine;

public class DebugInfoWindowPresenter : UIDataViewPresenter
{
    #region UI components

    [SerializeField] private UILabelPresenter _fpsCounterLabel;
    [SerializeField] private UILabelPresenter _trisCounterLabel;
    [SerializeField] private UILabelPresenter _vertsCounterLabel;

    #endregion


    private FloatProperty _fpsCounter;
    private IntProperty _trisCounter;
    private IntProperty _vertsCounter;


    /// <summary>
    /// Detaches from any previous property before binding the new one, so switching sources leaves
    /// no stale listener. The tris and verts setters follow the same pattern.
    /// </summary>
    public void SetFpsCounter(FloatProperty fpsCounter)
    {
        if (_fpsCounter != null)
            _fpsCounter.Detach(OnFpsCounterUpdated);

        _fpsCounter = fpsCounter;
        _fpsCounter.Bind(OnFpsCounterUpdated);
    }


    public void SetTrisCounter(IntProperty trisCounter)
    {
        if (_trisCounter != null)
            _trisCounter.Detach(OnTrisCounterUpdated);

        _trisCounter = trisCounter;
        _trisCounter.Bind(OnTrisCounterUpdated);
    }


    public void SetVertsCounter(IntProperty vertsCounter)
    {
        if (_vertsCounter != null)
            _vertsCounter.Detach(OnVertsCounterUpdated);

        _vertsCounter = vertsCounter;
        _vertsCounter.Bind(OnVertsCounterUpdated);
    }


    private void OnFpsCounterUpdated(float fps)
    {
        // At 30 or above the colour is green, from just above 10 up to below 30 it is yellow, and
        // at 10 or below it is red. For example, 10 is red and 10.5 is yellow.
        _fpsCounterLabel.SetTextColor(fps >= 30f ? Color.green : fps > 10f ? Color.yellow : Color.red);
        _fpsCounterLabel.SetText(fps.ToString());
    }


    private void OnTrisCounterUpdated(int trisCount)
    {
        _trisCounterLabel.SetText(trisCount.ToString());
    }


    private void OnVertsCounterUpdated(int vertsCount)
    {
        _vertsCounterLabel.SetText(vertsCount.ToString());
    }


    /// <summary>
    /// Polled every frame while the component is enabled. P pauses and R resumes, and both checks
    /// run, so pressing both in the same frame pauses and then resumes.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
            PauseGame();

        if (Input.GetKeyDown(KeyCode.R))
            ResumeGame();
    }


    private void PauseGame()
    {
        Game.Pause();
    }


    private void ResumeGame()
    {
        Game.Resume();
    }
}
