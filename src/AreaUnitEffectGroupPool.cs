/*
 * A grouped pool that builds area unit effects by loading the object named by the group under the
 * persistent scene transform.
 */
using Dradavio;
using UnityEngine;
namespace Dradavio
{

public class AreaUnitEffectGroupPool : GroupObjectPool<AreaUnitEffect>
{
    protected override AreaUnitEffect CreateNewOne(string groupName)
    {
        return AssetManager.LoadAreaEffectUnit(groupName, true, MapScene.NotDestoryTran).GetComponent<AreaUnitEffect>();
    }
}
}
