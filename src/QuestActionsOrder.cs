/*
 * Runs a quest's stages one after another. Begin starts the stage at the current index and listens
 * for it to stop; when it does, the index moves on and the next stage starts. Running past the
 * last stage calls Stop, which resets the index to 0 and raises OnStopEvent. Saves store the index
 * and the running stage's data.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Serialization.Editor;
using Mimenia.SDK.Tutorial;
using Prime31;
using UnityEngine;

public class QuestActionsOrder : MonoBehaviour,ISerializable<JsonObject> 
{
    public QuestData OwnerQuest;

    public List<QuestActions> Acts = new List<QuestActions>();
    [NonSerialized]
    public bool IsComplete;
    private int stage;

    private QuestActions active;

    public event Action<QuestActions> OnStartEvent;

    public event Action OnStopEvent;

    public QuestActions Active
    {
        get
        {
            return active;
        }
    }

    public bool IsAllActsDone
    {
        get { return Acts.TrueForAll(_act => _act.IsComplete()); }
    }

    public void Begin()
    {
        // Calling this again while a stage is running has no effect.
        if (active != null) return;

        active = Acts.Get(stage, null);
        if (active == null)
        {
           // No stage at this index means the sequence is over.
           Stop();
            return;
        }
        active.OnStopEvent += OnStop;
        active.Orders = this;
        active.Begin();

        OnStartEvent.Execute(active);

    }

    private void OnStop(ITutorialStageController _tutorialStageController)
    {
        _tutorialStageController.OnStopEvent -= OnStop;
        
        active = null;
        stage++;
        Begin();
    }

    public void Stop()
    {
        stage = 0;
        if (active != null)
        {
            // The handler is removed before the stage is stopped, so stopping it does not move on
            // to the next stage.
            active.OnStopEvent -= OnStop;
            active.Stop();
        }
        active = null;
        OnStopEvent.Execute();
    }

    public void Destroy()
    {
        // Listeners are cleared first, so destroying does not raise OnStopEvent.
        OnStopEvent = null;
        Stop();
        Destroy(gameObject);
    }

    public JsonObject Serialize()
    {
        // Nothing is saved unless a stage is running.
        if(ReferenceEquals(active,null))
            return null;

        var data = new JsonObject();
        
        data["s"] = stage;
        data["d"] = active.Serialize();

        return data;
    }

    public void Deserialize(JsonObject _data)
    {
        // Restores the index and hands the data to that stage, but does not start it; Begin does
        // that.
        stage = _data.Get("s", 0);
        var questActions = Acts.Get(stage, null);
        if(questActions != null)
            questActions.Deserialize(_data.Get<JsonObject>("d"));
    }
}
