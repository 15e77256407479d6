/*
 * A car unit that reports a fixed half size of 3.5 to its TownUnit base.
 */
using Mimenia.SDK.GUI;

public class TownUnitCar : TownUnit
{
    protected override float GetHalfSize()
    {
        return 3.5f;
    }
}
