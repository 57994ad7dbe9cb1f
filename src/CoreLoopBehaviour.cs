/*
 * Builds the game state machine on Awake, enters Init on Start, and forwards pause, single-mode
 * scene loads and destruction to it.
 */
using CoreLoop;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CoreLoopBehaviour : MonoBehaviour
{
    /// <summary>
    /// Static so that SetState can be called without an instance; another instance's Awake would
    /// replace it.
    /// </summary>
    private static GameStateMachine _stateMachine;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _stateMachine = new GameStateMachine();
        _stateMachine.AddState(new InitState(_stateMachine));
        _stateMachine.AddState(new InGameState(_stateMachine));
        _stateMachine.AddState(new ResetGameState(_stateMachine));
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Start()
    {
        // Start runs after Awake, so all three states are registered before Init is entered.
        SetState(StateName.Init);
    }

    private void OnApplicationPause(bool pause)
    {
        _stateMachine.Pause(pause);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Additive loads are ignored.
        if (mode == LoadSceneMode.Single)
        {
            _stateMachine.LevelWasLoaded(scene.buildIndex);
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        _stateMachine.Destroy();
    }

    public static void SetState(StateName state)
    {
        _stateMachine.GoToState(state.ToString());
    }
}
