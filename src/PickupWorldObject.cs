/*
 * Collectable star that spins and bobs its child model and can be picked up once. It is picked up
 * by anything touching its trigger or, if it sits over a pocket, by that pocket reporting an
 * entering ball or object. Pickup plays the particles and sound, disables the trigger, shrinks the
 * child and dispatches PickupCollected with the star type. Restore reverses this using the child's
 * local pose saved in Awake, and the pocket link is looked up after save data is restored.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PickupWorldObject : GameEventListener, ITransitionEventListener
{
    [Serializable]
    public enum Type { Unknown = 0, StarSilver1 = 1001, StarSilver2 = 1002, StarGold = 1003 }


    [SerializeField]
    Type type;

    [SerializeField]
    Transform transformableChild;

    [SerializeField]
    float rotationSpeed = 180;

    [SerializeField]
    Vector3 rotationAxis = Vector3.up;

    [SerializeField]
    Vector3 hoverMagnitude = Vector3.up;

    [SerializeField]
    float hoveSpeed = 1;

    [SerializeField]
    float pickupAnimDuration = 0.25f;

    public bool WasPickedUp { get; private set; }
    public bool IsLinkedToPocket
    {
        get { return this.linkedPocket != null; }
    }


    ParticleSystem[] particles;
    AudioSource sound;

    Vector3 childLocalIdentPos;
    Quaternion childLocalIdentRot;
    Vector3 childLocalIdentScale;

    Collider trigger;
    GameObject linkedPocket;

    void Awake()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
        trigger = GetComponentInChildren<Collider>();
        ResetParticles();
        ResetAudio();
        // The starting local pose is saved here so Update can hover around it and ResetChild can
        // return to it.
        childLocalIdentPos = transformableChild.localPosition;
        childLocalIdentRot = transformableChild.localRotation;
        childLocalIdentScale = transformableChild.localScale;
    }

    public void Restore()
    {
        ResetParticles();
        ResetAudio();
        ResetChild();        
        WasPickedUp = false;
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, object transitionPayload)
    {
        if(type == SceneChangeEventType.AfterSaveDataRestored)
        {
            FindLinkedPocket();
        }
    }

    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {

    }

    public override void NotifyWorldEvent(GameWorldEventType type, MonoBehaviour sender, GameObject interactor, object args)
    {
        if(type == GameWorldEventType.PocketEnterBall || type == GameWorldEventType.PocketEnterObject)
        {
            // Only the linked pocket counts, and the pocket object is passed as the interactor in
            // place of the ball.
            if(this.linkedPocket != null && sender.gameObject == this.linkedPocket)
            {
                HandlePickup(sender.gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // A star linked to a pocket ignores direct contact and waits for the pocket event.
        if(this.linkedPocket == null)
        {
            HandlePickup(collider.gameObject);
        }
    }
    


    void Update()
    {
        if (transformableChild != null)
        {
            transformableChild.Rotate(rotationAxis, Time.deltaTime * rotationSpeed);
            // Bobs along hoverMagnitude with a period of 2 / hoveSpeed units of
            // GameTimeManager.GlobalTime; for example, hoveSpeed 1 gives a 2-unit cycle.
            transformableChild.localPosition = childLocalIdentPos + hoverMagnitude * Mathf.Sin(GameTimeManager.GlobalTime * hoveSpeed * Mathf.PI);
        }
    }

    void HandlePickup(GameObject interactor)
    {
        // Guards against a second pickup, since both the trigger and the pocket event lead here.
        if(WasPickedUp)
        {
            return;
        }

        if (particles != null && particles.Length > 0)
        {
            foreach (var part in particles)
            {
                part.Play();
            }
        }
        if (sound != null)
        {
            sound.Play();
        }

        trigger.enabled = false;
        transformableChild.DOScale(0, pickupAnimDuration);
        WasPickedUp = true;
        GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.PickupCollected, this, interactor, type);
    }


    void FindLinkedPocket()
    {
        // Only stars at height 0.8 or above are checked, and the first pocket closer than 0.2
        // units becomes the link; squared distances avoid a square root.
        if(this.transform.position.y >= 0.8)
        {
            var pockets = FindObjectsOfType<PocketEnterBallTrigger>();
            var starPos = this.transform.position;
            float maxSqrDist = 0.2f * 0.2f;
            foreach (var pocket in pockets)
            {
                float sqrDist = (pocket.transform.position - starPos).sqrMagnitude;
                if(sqrDist < maxSqrDist)
                {
                    this.linkedPocket = pocket.gameObject;
                    break;
                }                
            }
        }
    }


    void ResetAudio()
    {
        // Caches the source that HandlePickup plays, and stops it and keeps it from playing on
        // awake so it sounds only on pickup.
        sound = GetComponentInChildren<AudioSource>();
        if (sound != null)
        {
            sound.playOnAwake = false;
            sound.Stop();
        }
    }

    void ResetParticles()
    {
        foreach (var part in particles)
        {
            part.playOnAwake = false;
            part.Stop();
            part.Clear();
        }
    }

    /// <summary>
    /// Also re-enables the trigger that HandlePickup turned off.
    /// </summary>
    void ResetChild()
    {
        transformableChild.localPosition = childLocalIdentPos;
        transformableChild.localRotation = childLocalIdentRot;
        transformableChild.localScale = childLocalIdentScale;
        trigger.enabled = true;
    }
}
