/*
 * A citizen that is not temporary and starts in the IDLE state.
 */
using UnityEngine;


public class EntityElvis : EntityCitizen
{
    public EntityElvis() : base() { } 

   protected override void Init()
    {
        base.Init();
        IsTemporary = false;
        CurrentEntityState = Mimenia.SDK.Entities.EntityState.IDLE;
    }



}
