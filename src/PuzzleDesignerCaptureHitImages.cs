/*
 * Captures one image per round from a hidden camera into a static array of 25 render textures
 * indexed by round number. The round is recorded on entering the aim state. Pressing the power
 * button moves the camera to the linked transform and renders into a fresh 720x1280 texture.
 * Releasing it hands that texture to the array slot, destroying the previous one, and stops the
 * camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PuzzleDesignerCaptureHitImages : GameEventListener
{
    /// <summary>
    /// Shared by all instances; each slot owns its texture, which is destroyed when the slot is
    /// overwritten or cleared.
    /// </summary>
    public static RenderTexture[] CapturedImages = new RenderTexture[25];

    Camera cam;
    int currentRound;
    Transform source;

    void Awake()
    {
        cam = GetComponent<Camera>();
        // Kept off so it renders only between power button down and up.
        cam.enabled = false;

        //reset table on awake
        CleanRT();
    }

    void OnDestroy()
    {
        Debug.Log("CLEAN RT");
        CleanRT();
    }

    static void CleanRT()
    {
        for (int i = 0; i < CapturedImages.Length; i++)
        {
            if (CapturedImages[i] != null)
            {
                Destroy(CapturedImages[i]);
            }

            CapturedImages[i] = null;
        }
    }

    public void Link(Transform source)
    {
        this.source = source;
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        if (type == GameStateEventType.EnterGameState_Aim && sender is GameStateManager)
        {
            currentRound = (sender as GameStateManager).CurrentRound;
        }

        if (type == GameStateEventType.OnUIPowerButtonDown)
        {
            cam.enabled = true;

            // A texture is created only when none is attached; the release branch detaches it, so
            // each press gets a new one.
            if (cam.targetTexture == null) { 
                cam.targetTexture = new RenderTexture(720, 1280, 24, RenderTextureFormat.ARGB32);
                cam.targetTexture.antiAliasing = 8;
                cam.targetTexture.anisoLevel = 8;
                cam.targetTexture.filterMode = FilterMode.Trilinear;
            }

            if(source != null)
            {
                transform.position = source.position;
                transform.rotation = source.rotation;
            }
            
        }else if(type == GameStateEventType.OnUIPowerButtonUp)
        {
            if (CapturedImages[currentRound] != null)
            {
                Destroy(CapturedImages[currentRound]);
            }

            CapturedImages[currentRound] = cam.targetTexture;
            cam.enabled = false;
            cam.targetTexture = null;
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args){}
}
