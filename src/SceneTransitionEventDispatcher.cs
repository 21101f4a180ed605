using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts a scene: loads the puzzle's saved world, where the scene has a puzzle, and tells every
/// ITransitionEventListener each step of the scene change.
/// </summary>
public class SceneTransitionEventDispatcher : MonoBehaviour
{
    /// <summary>
    /// Listeners that survive scene loads and so are not found in the scene.
    /// </summary>
    private static readonly List<ITransitionEventListener> dontDestroyOnLoadListeners = new List<ITransitionEventListener>();

    [SerializeField]
    private PuzzleSerializedObject puzzle;

    public static void RegisterDontDestroyOnLoadListener(ITransitionEventListener listener)
    {
        if (!dontDestroyOnLoadListeners.Contains(listener))
        {
            dontDestroyOnLoadListeners.Add(listener);
        }
    }

    public static void RemoveDontDestroyOnLoadListener(ITransitionEventListener listener)
    {
        dontDestroyOnLoadListeners.Remove(listener);
    }

    /// <summary>
    /// Tells every listener behaviour in the scene and every registered one, each once.
    /// </summary>
    public static void DispatchSceneChangeEvent(SceneChangeEventType type, object payload)
    {
        List<ITransitionEventListener> targets = new List<ITransitionEventListener>();
        foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
        {
            if (behaviour is ITransitionEventListener)
            {
                targets.Add(behaviour as ITransitionEventListener);
            }
        }
        foreach (ITransitionEventListener listener in dontDestroyOnLoadListeners)
        {
            if ((listener as Object) != null && !targets.Contains(listener))
            {
                targets.Add(listener);
            }
        }
        foreach (ITransitionEventListener listener in targets)
        {
            listener.NotifySceneChangeEvent(type, payload);
        }
    }

    private IEnumerator Start()
    {
        DispatchSceneChangeEvent(SceneChangeEventType.AfterSceneLoad, puzzle);
        // A scene without a puzzle (the home scene) has no world to load.
        if (puzzle != null)
        {
            yield return StartCoroutine(Serializer.HandleLoadByXML(File.ReadAllText(Serializer.GetPuzzlePath(puzzle.name))));
            // One frame so the objects just spawned have run Start.
            yield return null;
            DispatchSceneChangeEvent(SceneChangeEventType.AfterSaveDataRestored, puzzle);
        }
        DispatchSceneChangeEvent(SceneChangeEventType.AfterFadeIn, puzzle);
    }
}
