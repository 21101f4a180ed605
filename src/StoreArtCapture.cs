/*
 * Records store-art images while a shot plays out. While Armed and in the play state, LateUpdate
 * periodically saves supersized full-screen PNG screenshots and renders each child camera into new
 * high-resolution render textures kept per camera in Table, holding time at quarter speed. Game
 * state and world events switch auto-capture on and off and reset the time scale. The first
 * scene-change payload supplies the puzzle name used in file and texture names. Dispose destroys
 * the stored textures on Clean or on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class StoreArtCapture : GameEventListener, ITransitionEventListener
{
    [HideInInspector]
    public bool Armed;
    [HideInInspector]
    public bool CaptureFullApplication = true;
    [HideInInspector]
    public bool CaptureCinematicCams = true;
    [HideInInspector]
    public bool DisablePostFX = true;

    [SerializeField]
    private GameObject sceneSetup;
    [HideInInspector]
    public Dictionary<Camera, List<RenderTexture>> Table = new Dictionary<Camera, List<RenderTexture>>();

    [SerializeField]
    private int width = 2160;
    [SerializeField]
    private int height = 3840;

    [SerializeField]
    private int interval = 10;

    [SerializeField]
    private int antiAliasing = 4;

    [SerializeField]
    private int fullAppSuperSize = 2;

    bool doAutoCapture;
    string puzzleName;
    CameraShakeFX shakeFX;

	void Start () {
        // Child cameras are disabled so they render only when CaptureCineCam calls them; each gets
        // its own texture list.
        Camera[] cams = gameObject.GetComponentsInChildren<Camera>();
        foreach(var cam in cams)
        {
            cam.enabled = false;
            Table.Add(cam, new List<RenderTexture>());
        }

        if(sceneSetup != null)
        {
            sceneSetup.SetActive(false);
        }
    }

    public void Clean()
    {
        Dispose();
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        if(type == GameStateEventType.EnterGameState_Play)
        {
            doAutoCapture = true;
        }
        else if(type == GameStateEventType.EnterGameState_Aim || type == GameStateEventType.GameOver_ShowPopup)
        {
            doAutoCapture = false;
            // LateUpdate sets timeScale to 0.25 on every capturing frame, so leaving capture must
            // restore it.
            Time.timeScale = 1f;
        }
    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        if(type == GameWorldEventType.AllBallsStopped)
        {
            doAutoCapture = false;
            Time.timeScale = 1f;
        }
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload)
    {
        // Only the first puzzle name is kept; later payloads are ignored while the name is set.
        if(string.IsNullOrEmpty(puzzleName) && transitionPayload is PuzzleSerializedObject)
        {
            puzzleName = (transitionPayload as PuzzleSerializedObject).name;
        }
    }

    public void CaptureFullApp()
    {
        string saveName = "FullApp_" + puzzleName + "_" + Time.frameCount;
        
        if(DisablePostFX)
        {
            shakeFX = FindObjectOfType<CameraShakeFX>();
            if(shakeFX != null)
            {
                shakeFX.OverrideDisabled = true;
            }
        }

        var prevAntiAliasing = QualitySettings.antiAliasing;
        QualitySettings.antiAliasing = antiAliasing;
        
        // The second argument multiplies the screen resolution, so a value of 2 saves a 1080x1920
        // screen at 2160x3840.
        Application.CaptureScreenshot(GetSavePath(saveName), fullAppSuperSize);
        
        QualitySettings.antiAliasing = prevAntiAliasing;
    }

    void OnDestroy()
    {
        Dispose();
    }

    void Dispose()
    {
        foreach (var item in Table)
        {
            if (item.Value != null)
            {
                foreach (var rt in item.Value)
                {
                    if (rt != null)
                    {
                        Destroy(rt);
                    }
                }

                item.Value.Clear();

            }
        }
    }

    void LateUpdate()
    {
        if (!Armed || !doAutoCapture) { return; }

        // Full-app shots land on frames where frameCount minus one divides by interval; with
        // interval 10 those are frames 1, 11, 21.
        if (CaptureFullApplication && ((Time.frameCount - 1) % interval) == 0)
        {
            CaptureFullApp();
        }

        if (CaptureCinematicCams)
        {
            // count is 1 for the first camera enumerated and 2 for the next, so camera k fires
            // when frameCount + k is a multiple of interval; with interval 10 the first camera
            // renders on frames 9 and 19 and the second on 8 and 18, spreading renders across
            // frames.
            int count = 0;
            foreach (var pair in Table)
            {
                count++;
                if ((Time.frameCount + count) % interval == 0)
                {
                    CaptureCineCam(pair);
                }
            }
        }

        Time.timeScale = 0.25f;
    }

    void ForceCaptureAll()
    {
        foreach (var pair in Table)
        {
            CaptureCineCam(pair);
        }
    }

    void CaptureCineCam(KeyValuePair<Camera, List<RenderTexture>> pair)
    {
        if(sceneSetup != null)
        {
            sceneSetup.SetActive(true);
        }

        string rtName = puzzleName + "_" + pair.Key.name + "_" + Time.frameCount;

        //prevent from capturing the same camera angles
        if (pair.Value.FindIndex((item) => item.name == rtName) != -1)
        {
            return;
        }

        RenderTexture rt = new RenderTexture(width, height, 16, RenderTextureFormat.ARGB32);
        rt.autoGenerateMips = false;
        rt.antiAliasing = antiAliasing;
        rt.filterMode = FilterMode.Trilinear;
        rt.wrapMode = TextureWrapMode.Clamp;
        rt.name = rtName;

        //render HQ shadows
        var prevShadowRes = QualitySettings.shadowResolution;
        QualitySettings.shadowResolution = ShadowResolution.VeryHigh;

        // The camera keeps this texture as its target afterward; the list, not the camera, holds
        // it for Dispose.
        pair.Key.targetTexture = rt;
        pair.Key.RenderDontRestore();

        pair.Value.Add(rt);

        //set old shadow res
        QualitySettings.shadowResolution = prevShadowRes;

        if (sceneSetup != null)
        {
            sceneSetup.SetActive(false);
        }
    }

    string GetSavePath(string rtName)
    {
        // In the editor dataPath is the Assets folder, so captures go to a folder beside it,
        // created on first use.
        string folderPath = Application.dataPath + "/../StoreArtCaptures/FullApp";
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        return folderPath + "/" + rtName + ".png";
    }
}
