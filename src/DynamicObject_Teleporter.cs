/*
 * Teleports balls between paired teleporters during the play state. A ball whose layer is in mask
 * is frozen on entering the trigger and shrunk toward this teleporter's spawn point. It is then
 * placed at the destination teleporter, which is chosen by colour (red to green, green to blue,
 * any other to red), grown back, and given back its speed and direction. A static dictionary
 * shared by all teleporters records which one holds each ball in transit, and entering the aim
 * state kills those tweens and clears the dictionary. The collider is solid outside play mode and
 * acts as a trigger only in play mode.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DynamicObject_Teleporter : BaseSavableWorldObject
{
    [SerializeField] LayerMask mask;
    [SerializeField] GameObject spawnParticlesGO;

    CapsuleCollider trigger;
    Transform triggerTrans;
    AudioSource audioSource;
    bool isPlayMode = false;
    /// <summary>
    /// Lowest speed a ball leaves with, so a ball that entered almost at rest still moves away from
    /// the exit.
    /// </summary>
    float minimumVelocity = 0.35f;    

    protected void Start()
    {
        audioSource = GetComponentInChildren<AudioSource>();
        trigger = GetComponentInChildren<CapsuleCollider>();
        if (trigger != null)
        {
            triggerTrans = trigger.transform;
            // Starts solid; NotifyGameStateEvent turns it into a trigger only when the play state
            // is entered.
            trigger.isTrigger = false;

        }
    }

    /// <summary>
    /// On the destination teleporter, destinationY is treated as an offset from that teleporter's
    /// height; the fallback uses it as an absolute height on this teleporter.
    /// </summary>
    public Vector3 GetDestinationSpawnPoint(float destinationY)
    {
        var teleporter = FindDestinationTeleporter();
        if (teleporter != null)
        {
            return teleporter.GetLocalSpawnPoint(teleporter.transform.position.y + destinationY);
        }
        else
        {
            return GetLocalSpawnPoint(destinationY);
        }
    }


    /// <summary>
    /// Keeps the trigger's x and z but takes y from the caller; with no trigger, it returns a point
    /// above the world origin.
    /// </summary>
    public Vector3 GetLocalSpawnPoint(float destinationY)
    {
        if (triggerTrans != null)
        {
            return new Vector3(triggerTrans.position.x, destinationY, triggerTrans.position.z);
        }
        else
        {
            return new Vector3(0, destinationY, 0);
        }
    }

    public float GetTriggerRadius()
    {
        return trigger != null ? trigger.radius : 0;
    }


    // PLAY/AIM MODE
    public override void NotifyGameStateEvent(GameStateEventType type, MonoBehaviour sender, object args)
    {
        base.NotifyGameStateEvent(type, sender, args);
        if(type == GameStateEventType.EnterGameState_Aim)
        {
            // Kills the transform tweens of every ball in transit, across all teleporters, before
            // the shared dictionary is cleared.
            foreach(var ball in managed)
            {
                ball.Key.transform.DOKill();
            }
            managed.Clear();
            trigger.isTrigger = false;
            isPlayMode = false;
        }
        else if(type == GameStateEventType.EnterGameState_Play)
        {
            trigger.isTrigger = true;
            isPlayMode = true;
        }
        
    }


    // Static since i dont want multiple teleporters to take a ball
    static Dictionary<Rigidbody, DynamicObject_Teleporter> managed = new Dictionary<Rigidbody, DynamicObject_Teleporter>();


    void OnTriggerEnter(Collider collider)
    {
        if (!isPlayMode) return;

        // Converts the layer index into a bit and tests it against mask; for example, layer 8
        // gives 256, which passes only if bit 8 is set in mask.
        int layerBit = 1 << (collider.gameObject.layer);
        if((layerBit & mask) == layerBit)
        {
            var body = collider.gameObject.GetComponent<Rigidbody>();
            // ContainsKey stops a ball that any teleporter already holds from being taken again.
            if(body != null && !managed.ContainsKey(body))
            {
                // Velocity and scale are captured first because the following lines zero the
                // velocity and the tween shrinks the scale to 0.
                Vector3 impulseBeforeSpawn = body.velocity;
                float animDuration = 0.15f;
                Vector3 identScale = body.transform.localScale;
                var destY = body.transform.position.y;
                managed.Add(body, this);

                // Stop ball, cancel physical action.
                body.isKinematic = true;
                body.useGravity = false;
                body.velocity = body.angularVelocity = Vector3.zero;
                GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.WorldObjectTeleportBegin, this, body.gameObject, null);

                SpawnParticles();
                audioSource.Play();

                body.transform.DOScale(0, animDuration);

                // The ball first slides to this teleporter's centre at its own height while it
                // shrinks, then is moved to the destination and grown back; physics resumes only
                // after both steps.
                body.transform.DOMove(GetLocalSpawnPoint(destY), animDuration).OnComplete(() => {
                    TeleportTransform(body.transform, destY);
                    GameEventDispatcher.DispatchWorldObjectEvent(GameWorldEventType.WorldObjectTeleportSpawn, this, body.gameObject, null);

                    body.transform.DOScale(identScale, animDuration).OnComplete(() => {
                        body.isKinematic = false;
                        body.useGravity = true;
                        // Direction is kept and speed is raised to at least minimumVelocity, so
                        // entering at 0.1 leaves at 0.35; a zero velocity normalizes to zero and
                        // adds no force.
                        float force = Mathf.Max(minimumVelocity, impulseBeforeSpawn.magnitude);
                        body.AddForce(impulseBeforeSpawn.normalized * force, ForceMode.VelocityChange);
                    });
                });
            }
        }

    }


    void OnTriggerExit(Collider collider)
    {
        if (!isPlayMode) return;

        var body = collider.GetComponent<Rigidbody>();
        // The entry is removed only when the ball leaves a teleporter other than the one holding
        // it, so leaving the source trigger keeps the hold.
        if(body != null && managed.ContainsKey(body) && managed[body] != this)
        {
            managed.Remove(body);
        }
    }

    void TeleportTransform(Transform ballTransform, float destinationY)
    {
        var teleporter = FindDestinationTeleporter();
        if(teleporter != null)
        {
            // Shifting by the height difference keeps the ball at the same relative height; for
            // example, entering at 1.2 here (height 1.0) with the destination at 3.0 gives 3.2.
            float yOffset = teleporter.transform.position.y - transform.position.y;
            ballTransform.position = teleporter.GetLocalSpawnPoint(destinationY + yOffset);
            teleporter.SpawnParticles();
        }
        else
        {
            ballTransform.position = GetLocalSpawnPoint(destinationY);
        }
        
    }


    DynamicObject_Teleporter FindDestinationTeleporter()
    {

        var target = WorldObjectType.DynamicObject_TeleportRed;
        if(resourceType == WorldObjectType.DynamicObject_TeleportRed)
        {
            target = WorldObjectType.DynamicObject_TeleportGreen;
        }
        else if(resourceType == WorldObjectType.DynamicObject_TeleportGreen)
        {
            target = WorldObjectType.DynamicObject_TeleportBlue;
        }

        // Searches every teleporter in the scene on each call; if none matches the colour, it
        // takes the first one that is not this one, which is null when this is the only one.
        var list = FindObjectsOfType<DynamicObject_Teleporter>();
        var other = Array.Find(list, (item) => { return item.resourceType == target; });
        if(other == null)
        {
            Debug.Log("Teleporter " + target + " Not found! Picking default from list: " + list.Length);
            other = Array.Find(list, (item) => { return item != this; });
        }
        return other;        
    }

    void SpawnParticles()
    {
        var particles = GameObject.Instantiate(spawnParticlesGO);
        // The copy is placed where the template sits, so each teleporter's own template sets where
        // the burst appears.
        particles.transform.position = spawnParticlesGO.transform.position;
        particles.SetActive(true);
    }


}
