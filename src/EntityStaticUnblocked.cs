/*
 * When placed inside a known area, becomes clickable and intercepts first selection. The handler
 * shows the area's level as floating text and returns true if the area is locked above the
 * player's level or the passed flag is false.
 */
using UnityEngine;

public class EntityStaticUnblocked : EntityStatic
{
    protected override void Init()
    {
        base.Init();

        if (Map != null)
        {
            Area area = AreaManager.FindArea(ViewObjectPosition);

            if (area == null) return;

            Map.IsClickableSet(this, true , 2);
            Map.OnSelectFirst += _b =>
            {
                if ((Player.level < area.Level && !area.Unlocked) || !_b)
                {
                    SoaringText.instance.Init(area.Level, 1f);
                    return true;
                }

                return false;
            };
        }
    }
}
