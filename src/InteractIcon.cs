/*
 * Keeps a Spine prompt icon's skin in step with the current control type, reskinning when the
 * input handler reports a change and retrying every frame until the skeleton reports the requested
 * skin.
 */
using UnityEngine;

public class InteractIcon : MonoBehaviour 
{
    Spine.Unity.SkeletonAnimator sk;
    private string currentSkin;
    private bool hasUpdated = false;
    void Start()
    {
        sk = GetComponent<Spine.Unity.SkeletonAnimator>();
        currentSkin = sk.skeleton.skin.name;
        InputHandler.ih.onInputChange += ReskinIcon;
    }
    private void OnDestroy()
    {
        // Removing the handler stops the input event from calling into this destroyed component.
        InputHandler.ih.onInputChange -= ReskinIcon;
    }
    public void ReskinIcon()
    {
        string skinName = "Action - " + InputHandler.control.ToString();
        sk.skeleton.SetSkin(skinName);
        currentSkin = sk.skeleton.skin.name;
        if (currentSkin != skinName)
        {
            hasUpdated = false;
        }
        else
        {
            hasUpdated = true;
        }
    }
	// Update is called once per frame
	void Update () {
		if (!hasUpdated)
        {
            ReskinIcon();
        }
	}
}
