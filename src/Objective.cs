/*
 * Abstract base for quest goals that carry a minimum player Level. The level is written to JSON
 * under the key "l", and subclasses extend Serialize and Deserialize with their own data.
 */
using System;
using UnityEngine;

#region

using Mimenia.SDK;
using Mimenia.SDK.Serialization;
using Prime31;

#endregion
/// <summary>
/// Цель квеста
/// </summary>
[Serializable]
public abstract class Objective : ISerializable<JsonObject> 
{

    [Tooltip("Уровень  игрока, начиная с которого ему начнет выдаваться данная цель вместо более низкоуровневой.")]
    public int Level = 1;

    protected Objective()
    {
       
    }

    /// <summary>
    /// Вызывается в момент выдачи цели игроку.
    /// </summary>
    public virtual void OnGenerate()
    {
    }

    public virtual JsonObject Serialize()
    {
        return new JsonObject
                     {
                         {"l", Level}
                     };
    }

    public virtual void Deserialize(JsonObject _data)
    {
        // When the "l" key is missing the level becomes 0, not the field's initial 1.
        Level = _data.Get("l", 0);
    }
}
