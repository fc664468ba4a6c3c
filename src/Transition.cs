/*
 * A scene exit that loads TransitionToScene at TransitionToCoords when the player enters range.
 * Awake registers it with FadeLoader under its root object's name. Preload asks FadeLoader to
 * preload the target at loadPriority, but only while this trigger's scene is active, and Activate
 * loads only after that has happened.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Transition : Trigger
{
    [SerializeField]
    private string TransitionToScene;

    [SerializeField]
    private int loadPriority;
    [SerializeField]
    private Vector2 TransitionToCoords;

    [SerializeField]
    private float fadeOutDuration;
    [SerializeField]
    private float fadeInDuration;

    private bool started;

    private string parentScene = string.Empty;

    private void Awake()
    {
        if (parentScene == string.Empty)
        {
            // The root object's name serves as the scene key, the same one Trigger.Update compares
            // with FadeLoader.activeScene.
            parentScene = transform.root.name;
        }
        FadeLoader.AddTransition(parentScene, this);
    }

    public void Preload()
    {
        if (FadeLoader.activeScene == parentScene)
        {
            FadeLoader.Preload(TransitionToScene, loadPriority);
            started = true;
        }
    }
    
    protected override void Activate()
    {
        if (started)
        {
            FadeLoader.Load(TransitionToScene, TransitionToCoords, fadeOutDuration, fadeInDuration);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        base.OnDrawGizmos();
    }
}
